/*
 * A left-column row in the build tab that shows a structure star bar and a thermal star bar under
 * a localized label. On hover it acts like a material row: entering or leaving reports its sibling
 * index to BuildTabContent, and SetSelected swaps its background between the hovered colour and
 * the colour read in Awake.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalmeria.Localization;

namespace Jalmeria.UI.Build
{
    public class BuildingRequiredElementBars : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, RequiredMaterialListLeftColumnElement
    {
        public LocalizedUIText text;
        public BuildingStarBar structureBar;
        public BuildingStarBar thermalBar;
        public Color hoveredColor;

        private Color baseColor;
        private Image backgroundImage;
        private BuildTabContent buildTabContent;

        private void Awake()
        {
            this.buildTabContent = GetComponentInParent<BuildTabContent>();
            this.backgroundImage = GetComponent<Image>();
            // Read only once here, so SetSelected(false) brings back whatever colour the Image had
            // at startup.
            this.baseColor = this.backgroundImage.color;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            buildTabContent.SelectConstructiveProcessPartIndex(this.transform.GetSiblingIndex());
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            buildTabContent.UnselectConstructiveProcessPartIndex(this.transform.GetSiblingIndex());
        }

        public void SetSelected(bool selected)
        {
            this.backgroundImage.color = selected ? hoveredColor : baseColor;
        }
    }
}

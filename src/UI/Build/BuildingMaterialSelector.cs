/*
 * A required-material row in the build tab that highlights the matching part of the construction
 * process while the pointer is over it. Entering or leaving the row reports its sibling index to
 * BuildTabContent. SetSelected only switches the row's tint between the hovered colour and the
 * colour read in Awake.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.UI.Material;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI.Build
{
    public class BuildingMaterialSelector : RequiredMaterialSelector, IPointerEnterHandler, IPointerExitHandler
    {
        public Color hoveredColor;

        private Color baseColor;
        private Image backgroundImage;
        private BuildTabContent buildTabContent;

        private void Awake()
        {
            this.buildTabContent = GetComponentInParent<BuildTabContent>();
            this.backgroundImage = GetComponent<Image>();
            this.baseColor = this.backgroundImage.color;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The sibling index serves as the part index, so the row order under the parent must
            // match the order of the constructive process parts.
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

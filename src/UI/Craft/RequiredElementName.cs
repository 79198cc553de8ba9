/*
 * Name row in a required-material list. SetSelected switches its background between a hover color
 * and the color it had on Awake.
 */
using Jalmeria.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Craft
{
    public class RequiredElementName : MonoBehaviour, RequiredMaterialListLeftColumnElement
    {
        public Image backgroundImage;
        public LocalizedUIText nameText;
        public Color hoveredColor;
        private Color baseColor;

        void Awake()
        {
            // Captured once, so that SetSelected(false) restores the starting color.
            baseColor = backgroundImage.color;
        }

        public void SetSelected(bool selected)
        {
            backgroundImage.color = selected ? hoveredColor : baseColor;
        }
    }
}

/*
 * Required-tool bar that holds a localized label and a star bar. SetSelected tints the Image on
 * the same GameObject between a hover color and its starting color.
 */
using Jalmeria.Localization;
using Jalmeria.UI.Build;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI.Craft
{
	public class ToolRequiredElementBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public LocalizedUIText text;
		public BuildingStarBar structureBar;
		public Color hoveredColor;
		private Color baseColor;

		private Image backgroundImage;

		void Awake()
		{
			// The Image must be on this GameObject. Its color is read once here, and
			// SetSelected(false) goes back to that color.
			backgroundImage = GetComponent<Image>();
			baseColor = backgroundImage.color;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
		}

		public void OnPointerExit(PointerEventData eventData)
		{
		}

		public void SetSelected(bool selected)
		{
			backgroundImage.color = selected ? hoveredColor : baseColor;
		}
	}
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalmeria.UI.VillagerUI
{
	/// <summary>
	/// List entry that selects its villager on click and highlights on hover.
	/// </summary>
	public class VillagerListItem : VillagerPanel, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// Color of the background when the list element is hovered
		/// </summary>
		public Color hoveredColor;

		/// <summary>
		/// Moves up the villager button of <see cref="VillagerPanel.villager"/>
		/// </summary>
		public Button moveUpButton;

		/// <summary>
		/// Moves down the villager button of <see cref="VillagerPanel.villager"/>
		/// </summary>
		public Button moveDownButton;

		private static readonly Color defaultColor = Color.white;

		private Image background;

		private void Awake()
		{
			// The background is cached in Awake, because OnEnable uses it and runs right after.
			background = GetComponent<Image>();
		}

		private void OnEnable()
		{
			background.color = GetDefaultColor();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			VillagerSelector.Instance.SetSelectedVillager(villager);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			background.color = hoveredColor;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			background.color = GetDefaultColor();
		}

		private Color GetDefaultColor()
		{
			// The selected villager keeps the hover color, so the highlight stays after the
			// pointer leaves.
			return (VillagerSelector.Instance.SelectedVillager == villager) ? hoveredColor : defaultColor;
		}
	}
}

using Jalmeria.UI.Window;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI.VillagerUI
{
	/// <summary>
	/// Portrait button in the villager bar. It shows the selection state and a time bar for actions
	/// used this turn.
	/// </summary>
	public class VillagerButton : MonoBehaviour, IPointerClickHandler
	{
		private Villager villager;

		/// <summary>
		/// Color of elements when the villager is selected
		/// </summary>
		public Color selectedColor;

		/// <summary>
		/// Color of elements when the villager is not selected
		/// </summary>
		public Color unselectedColor;

		/// <summary>
		/// Background of the portrait
		/// </summary>
		public Image portraitBg;
		
		/// <summary>
		/// Portrait of the villager
		/// </summary>
		public Image portrait;

		/// <summary>
		/// Button of the villager
		/// </summary>
		public Button button;

		/// <summary>
		/// Background of the time bar
		/// </summary>
		public Image timeBarBg;

		/// <summary>
		/// Time bar
		/// </summary>
		public Image timeBar;

		/// <summary>
		/// When the villager is selected, the halo indicates it.
		/// </summary>
		public Image halo;

		/// <summary>
		/// Additional transform object which is used to always be on the edge of the portrait when the portrait scales
		/// </summary>
		public Transform imageContainer;

		/// <summary>
		/// The <see cref="DraggableVillager"/> of the button object (the main root).
		/// </summary>
		public DraggableVillager draggableVillager;

		public void SetVillager(Villager villager)
		{
			this.villager = villager;

			portrait.sprite = villager.portraitCircle;

			UpdateTimeBar();
		}

		public Villager GetVillager()
		{
			return villager;
		}

		public void UpdateSelection(Villager selectedVillager)
		{
			// The selected villager's button is disabled so selecting it again does nothing.
			button.interactable = (villager != selectedVillager);

			halo.gameObject.SetActive(villager == selectedVillager);
			portraitBg.color = timeBarBg.color = portrait.color = timeBar.color = (villager == selectedVillager) ? selectedColor : unselectedColor;
		}

		public void OnClick()
		{
			VillagerSelector.Instance.SetSelectedVillager(villager);
		}

		public void UpdateTimeBar()
		{
			// Cast to float so integer division doesn't truncate. Example: 3 of 8 gives a fill of
			// 0.375.
			timeBar.fillAmount = (float)villager.actionTime / GameConstants.Instance.villagerMaxActionTimePerTurn;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A double click opens the character window. A single click selects the villager
			// through OnClick.
			if (eventData.clickCount == 2)
			{
				VillagerSelector.Instance.OpenCharacterWindow();
			}
		}
	}
}

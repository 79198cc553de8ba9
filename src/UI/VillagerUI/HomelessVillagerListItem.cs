/*
 * Lets a homeless villager be dragged from the list onto a dwelling slot. A copy follows the
 * pointer, and the slot stored on that copy when the drag ends decides whether the villager is
 * housed. houseTool.dragging stays true for the whole drag.
 */
using FMODUnity;
using Jalmeria.Building;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI.VillagerUI
{
	public class HomelessVillagerListItem : VillagerListItem, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
	{
		public DwellingVillagerSlot hoveredSlot;

		public HouseTool houseTool;

		private HomelessVillagerListItem draggedCopy;

		private Vector2 dragPosDelta;

		public void OnBeginDrag(PointerEventData eventData)
		{
			houseTool.dragging = true;
			draggedCopy = DragAndDropManager.Instance.ManageOnBeginDrag(gameObject).GetComponent<HomelessVillagerListItem>();
		}

		public void OnDrag(PointerEventData eventData)
		{
			draggedCopy.transform.position = eventData.position - dragPosDelta;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// This is read before the copy is destroyed, because the copy is what holds the slot.
			hoveredSlot = draggedCopy.hoveredSlot;

			Destroy(draggedCopy.gameObject);
			DragAndDropManager.Instance.currentlyDraggedObject = null;

			if (hoveredSlot != null)
			{
				hoveredSlot.SetVillager(villager);
				VillagerSelector.Instance.UpdateSelectedVillagerComponent();
				// The list is refreshed so the newly housed villager is no longer listed as
				// homeless.
				GetComponentInParent<HouseTabContent>().UpdateHomelessVillagersList();
				Village.Village.Instance.VillagerAssigned();

				hoveredSlot = null;
			}
			houseTool.dragging = false;
		}

		/// <summary>
		/// Left empty so that clicks never select the villager through the base class.
		/// </summary>
		public override void OnPointerClick(PointerEventData eventData)
		{
			// Prevent double selecting villager with this script and VillagerListItem
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// This offset keeps the grabbed point under the cursor during OnDrag.
			dragPosDelta = eventData.position - (Vector2)transform.position;
		}
	}
}

using System.Collections.Generic;
using FMODUnity;
using Jalmeria.Building;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI.VillagerUI
{
	/// <summary>
	/// Lets a villager be dragged between the list and dwelling slots. A temporary copy follows the
	/// cursor, and this original applies the result when the drag ends.
	/// </summary>
	public class DraggableVillager : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
	{
		/// <summary>
		/// Right margin of the list area.
		/// <para>This is used to let the user move the villager to a new position at the end of the list by dropping it at the right of the end of the list.</para>
		/// <para>This is used because the cursor cannot be inside the list when the cursor hovers the list item.</para>
		/// </summary>
		private const int LIST_AREA_MARGIN_RIGHT = 64;

		[EventRef]
		public string villagerHousedSound;

		public DwellingSlot destDwellingSlot;

		private DraggableVillager draggedCopy;

		private Vector2 dragPosDelta;
		public void OnBeginDrag(PointerEventData eventData)
		{
			draggedCopy = DragAndDropManager.Instance.ManageOnBeginDrag(gameObject).GetComponent<DraggableVillager>();
		}

		public void OnDrag(PointerEventData eventData)
		{
			// dragPosDelta keeps the grab point under the cursor, so the copy doesn't jump to its
			// pivot.
			draggedCopy.transform.position = eventData.position - dragPosDelta;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// Reordering within the list runs before the copy is destroyed, because it reads the
			// copy's position.
			MoveVillagerToDraggedCopyPosition();

			// The drop target is recorded on the copy while hovering, so it is read back from
			// there before destruction.
			destDwellingSlot = draggedCopy.destDwellingSlot;
			Destroy(draggedCopy.gameObject);
			DragAndDropManager.Instance.currentlyDraggedObject = null;

			DwellingSlot sourceDwellingSlot = GetComponent<DwellingSlot>();
			if (sourceDwellingSlot == null)
			{
				// Drag the villager from the list ...
				VillagerButton villagerButton = GetComponent<VillagerButton>();
				Villager villager = villagerButton.GetVillager();

				if (destDwellingSlot != null)
				{
					// ... and move him to a new dwelling
					Dwelling oldDwelling = Village.Village.Instance.GetDwelling(villager);
					if (oldDwelling != null)
					{
						// The old slot is cleared by index so the villager never sits in two
						// dwellings at once.
						int index = Utility.IndexOf(oldDwelling.villagers, villager);
						oldDwelling.villagers[index] = null;

						// If the panel is currently displaying the actual old dwelling, need to update the panel.
						if (UIManager.Instance.dwellingDetails.Dwelling == oldDwelling)
						{
							DwellingSlot oldDwellingSlot = UIManager.Instance.dwellingDetails.GetDwellingSlot(index);
							oldDwellingSlot.Villager = null;
						}
					}

					// The dwelling array and the slot UI are assigned together to keep them in
					// sync. Any villager already in that slot is overwritten.
					destDwellingSlot.Dwelling.villagers[destDwellingSlot.Index] = destDwellingSlot.Villager = villager;
					RuntimeManager.PlayOneShot(villagerHousedSound);

					VillagerSelector.Instance.UpdateSelectedVillagerComponent();
					Village.Village.Instance.VillagerAssigned();
				}
			}
			else
			{
				// Drag the villager from a dwelling ...
				Villager sourceVillager = sourceDwellingSlot.Villager;

				// A drop outside every slot means the villager is moved out of the dwelling.
				if (destDwellingSlot == null)
				{
					// ... and move him to a free state (remove from dwelling)
					sourceDwellingSlot.Dwelling.villagers[sourceDwellingSlot.Index] = sourceDwellingSlot.Villager = null;
					RuntimeManager.PlayOneShot(villagerHousedSound);

					Village.Village.Instance.VillagerUnassigned();
				}
				else
				{
					// ... and move him to a new dwelling
					if (destDwellingSlot != sourceDwellingSlot)
					{
						Villager destVillager = destDwellingSlot.Villager;
						destDwellingSlot.Dwelling.villagers[destDwellingSlot.Index] = destDwellingSlot.Villager = sourceVillager;

						sourceDwellingSlot.Dwelling.villagers[sourceDwellingSlot.Index] = sourceDwellingSlot.Villager = destVillager;
						RuntimeManager.PlayOneShot(villagerHousedSound);

						VillagerSelector.Instance.UpdateSelectedVillagerComponent();
						Village.Village.Instance.VillagerAssigned();
					}
				}
			}

			// The target is cleared so a stale value can't affect the next drag.
			destDwellingSlot = null;
			DragAndDropManager.Instance.currentlyDraggedObject = null;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			dragPosDelta = eventData.position - (Vector2)transform.position;
		}

		private void MoveVillagerToDraggedCopyPosition()
		{
			RectTransform panelRectTransform = transform.parent as RectTransform;
			Vector2 panelPosition = panelRectTransform.position;
			Vector2 panelSize = panelRectTransform.sizeDelta;

			RectTransform dragRectTransform = draggedCopy.transform as RectTransform;
			Vector2 dragPosition = dragRectTransform.position;
			Vector2 dragSize = dragRectTransform.sizeDelta;

			// AABB overlap test. The right edge is extended by LIST_AREA_MARGIN_RIGHT so a drop
			// just past the last item still counts.
			bool insideBounds = dragPosition.x < panelPosition.x + panelSize.x + LIST_AREA_MARGIN_RIGHT
				&& dragPosition.y < panelPosition.y + panelSize.y
				&& panelPosition.x < dragPosition.x + dragSize.x
				&& panelPosition.y < dragPosition.y + dragSize.y;

			if (insideBounds)
			{
				// Slots are 64 px wide, rounded to the nearest gap. Example: an offset of 150
				// gives floor(2.34+0.5)=2. The result is clamped to 0..childCount.
				int newIndex = Mathf.Max(0, Mathf.Min(panelRectTransform.childCount, Mathf.FloorToInt((dragPosition.x - panelPosition.x) / 64 + 0.5f)));

				List<Villager> villagers = Village.Village.Instance.Villagers;
				VillagerButton villagerButton = GetComponent<VillagerButton>();
				Villager draggedVillager = villagerButton.GetVillager();
				int oldIndex = villagers.IndexOf(draggedVillager);

				villagers.RemoveAt(oldIndex);
				// Removing the item first shifts later indices left by one, so the target index is
				// adjusted. Example: moving from 1 to 3 inserts at 2.
				if (oldIndex < newIndex)
				{
					newIndex--;
				}
				villagers.Insert(newIndex, draggedVillager);

				// Immediately update the UI
				VillagerSelector.Instance.OnVillagersChanged(); 
			}
		}
	}
}

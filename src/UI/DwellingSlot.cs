/*
 * One villager slot in a dwelling. SetData records the dwelling and the slot index, then shows the
 * villager's portrait and action-time bar, or hides both when the slot is empty. While a villager
 * is being dragged, hovering this slot names it as the drop destination, and leaving it clears the
 * destination. Clicking opens the shared villager picker for this slot. The Villager setter only
 * refreshes the visuals; writing into the dwelling's villager array is left to the caller.
 */
using System;
using Jalmeria.Village;
using Jalmeria.UI.VillagerUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class DwellingSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public Image backgroundImage;
        public Sprite hoveredBackground;
        public Sprite defaultBackground;
        public Image villagerIcon;
        public Image timeBar;
        public DraggableVillager draggableVillager;

        private Villager villager;

        private Building.Dwelling dwelling;
        private int index;

        public Villager Villager
        {
            get { return villager; }
            // Routed through SetVillager so the portrait, the bar and draggability stay in step
            // with the value.
            set { SetVillager(value); }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (DragAndDropManager.Instance.currentlyDraggedObject != null) {
                DraggableVillager draggedVillager = DragAndDropManager.Instance.currentlyDraggedObject.GetComponent<DraggableVillager>();
                // Only a dragged villager gets a destination. Other drag types still get the hover
                // sprite.
                if (draggedVillager != null && draggedVillager.gameObject != gameObject)
                    draggedVillager.destDwellingSlot = this;
            }
            backgroundImage.sprite = hoveredBackground;
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            if (DragAndDropManager.Instance.currentlyDraggedObject != null) {
                DraggableVillager draggedVillager = DragAndDropManager.Instance.currentlyDraggedObject.GetComponent<DraggableVillager>();
                if (draggedVillager != null && draggedVillager.gameObject != gameObject)
                    draggedVillager.destDwellingSlot = null;
            }
            backgroundImage.sprite = defaultBackground;
        }

        public void SetData(Villager villager, Building.Dwelling dwelling, int index)
        {
            this.dwelling = dwelling;
            this.index = index;
            SetVillager(villager);
        }

        private void SetVillager(Villager villager)
        {
            this.villager = villager;
            villagerIcon.gameObject.SetActive(villager != null);
            timeBar.gameObject.SetActive(villager != null);
            if (villager != null) {
                villagerIcon.sprite = villager.portraitCircle;
                // The cast avoids integer division. For example, 3 of a maximum 6 gives 0.5, where
                // integer math would give 0.
                timeBar.fillAmount = (float)villager.actionTime / GameConstants.Instance.villagerMaxActionTimePerTurn;
            }
            // Dragging is off for an empty slot, so there is nothing to drag from it.
            draggableVillager.enabled = villager != null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The picker is positioned and rebuilt for this slot before it is shown.
            UIManager.Instance.dwellingSlotVillagerList.SetData(this);
            UIManager.Instance.dwellingSlotVillagerList.gameObject.SetActive(true);
        }

        public Building.Dwelling Dwelling
        {
            get { return dwelling; }
        }

        public int Index
        {
            get { return index; }
        }
    }
}

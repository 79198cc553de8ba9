/*
 * Makes a villager's equipped-tool slot a drop target that also stays draggable. A drop swaps
 * items: the source frame gets the previously equipped tool through ItemDropped, and this slot and
 * the villager take the dragged one. The slot must sit under a VillagerPanel, whose villager is
 * read on every exchange. An empty slot shows a placeholder icon, keeps its tooltip enabled, and
 * switches between the no-tool and tool-equipped tooltip texts.
 */
using Jalmeria.Audio;
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class EquippedToolDroppable : DraggableItemFrame, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Sprite noItemSprite;
        public GameObject[] noToolEquippedTooltipTexts;
        public GameObject[] toolEquippedTooltipTexts;

        public void OnDrop(PointerEventData eventData)
        {
            if (DropAccepted(eventData))
            {
                var dragObjectFrame = eventData.pointerDrag.GetComponent<DraggableItemFrame>();
                // Marked accepted on the source before anything else in the exchange.
                dragObjectFrame.SetDropAccepted();

                // The dragged instance is read before ItemDropped runs, because the source's
                // listeners may replace it with the item handed over.
                var exchangedWithItemInstance = dragObjectFrame.ItemInstance;
                // This slot's current tool, possibly null, goes back to the source.
                dragObjectFrame.ItemDropped(this.itemInstance);

                ItemInstance = exchangedWithItemInstance;
                this.Villager.EquippedTool = exchangedWithItemInstance;

                // The source's copy is removed here, which also clears the dragged object and
                // resets the source background.
                DestroyDraggedCopy(dragObjectFrame);
                FMODUnity.RuntimeManager.PlayOneShot(AudioManager.Instance.dropToolSound);
                VillagerSelector.Instance.UpdateSelectedVillagerComponent();
                UIManager.Instance.storageWindow.UpdateItemList();
            }
        }

        private bool DropAccepted(PointerEventData eventData)
        {
            var dragGameObject = eventData.pointerDrag;

            if (dragGameObject != null)
            {
                var dragObjectFrame = dragGameObject.GetComponent<DraggableItemFrame>();
                // Dropping the slot on itself is rejected.
                if (dragObjectFrame != null && dragObjectFrame != this)
                {
                    // Only instances whose item carries a Tool component are accepted.
                    var tool = dragObjectFrame.ItemInstance.item.GetComponent<Tool>();
                    if (tool != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs when this slot was the drag source and another target handed back an item. The slot
        /// and the villager's equipped tool both take that item, which may be null.
        /// </summary>
        public override void ItemDropped(ItemInstance exchangedWithItemInstance)
        {
            base.ItemDropped(exchangedWithItemInstance);
            ItemInstance = exchangedWithItemInstance;
            this.Villager.EquippedTool = exchangedWithItemInstance;
        }

        private Villager Villager
        {
            get
            {
                // Requires the direct parent to hold a VillagerPanel.
                return this.transform.parent.GetComponent<VillagerPanel>().GetVillager();
            }
        }

        protected override void SetItemInstance(ItemInstance itemInstance)
        {
            base.SetItemInstance(itemInstance);

            // The base hides the icon for an empty slot. Here it is shown again with the
            // placeholder sprite.
            if (itemInstance == null)
            {
                this.itemIcon.sprite = this.noItemSprite;
                this.itemIcon.gameObject.SetActive(true);
            }

            foreach(var tooltipText in this.toolEquippedTooltipTexts)
            {
                tooltipText.SetActive(itemInstance != null);
            }

            foreach (var tooltipText in this.noToolEquippedTooltipTexts)
            {
                tooltipText.SetActive(itemInstance == null);
            }

            var itemToolTip = GetComponent<ToolTipDisplayer>();
            // The tooltip stays on even when empty, so the no-tool texts can be seen. This
            // overrides the base, which disables it for null. A ToolTipDisplayer on this object is
            // required.
            itemToolTip.enabled = true;
        }
    }
}

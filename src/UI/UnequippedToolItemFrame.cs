/*
 * A draggable frame for a tool that is not equipped. Dropping it onto a slot equips the tool,
 * removes it from the map and destroys the frame.
 */
using UnityEngine;

namespace Jalmeria.UI
{
    public class UnequippedToolItemFrame : DraggableItemFrame
    {
        protected override void SetItemInstance(Item.ItemInstance itemInstance)
        {
            base.SetItemInstance(itemInstance);
        }

        /// <summary>
        /// After the base drop, the tool's map entity is removed and the stock manager is told the
        /// tool was equipped. Any tool it was exchanged with is placed near the dropped tool's map
        /// position, read after that removal. The frame destroys itself last.
        /// </summary>
        public override void ItemDropped(Item.ItemInstance exchangedWithItemInstance)
        {
            base.ItemDropped(exchangedWithItemInstance);
            Village.Village.Instance.levelMap.RemoveEntity(ItemInstance.GetComponent<Map.MapEntity>(), false);
            Village.Village.Instance.stockManager.ToolEquipped(ItemInstance as Map.ItemOnMap);
            OnEndDrag(null);
            if (exchangedWithItemInstance != null)
            {
                Village.Village.Instance.AddItemNearPosition((Map.ItemOnMap)exchangedWithItemInstance, ItemInstance.GetComponent<Map.MapEntity>().positionOnMap);
            }
            Destroy(gameObject);
        }
    }
}

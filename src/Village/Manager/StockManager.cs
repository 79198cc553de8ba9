/*
 * Finds warehouse storage slots for items and records which item entity each slot holds. Lookups
 * scan Village.Instance.Warehouses in order and take the first slot that already holds or is
 * reserved for the item, falling back to the first empty unreserved slot. Callers get a SlotInfo
 * pairing the slot with its warehouse, whose delivery point is the footprint's far corner;
 * FlyingItemMoveFinished then merges an arriving entity into that slot.
 */
using System;
using System.Collections.Generic;
using Jalmeria.Map;
using Jalmeria.Map.Animation;
using Jalmeria.Building;
using Jalmeria.Item;
using UnityEngine;
using Jalmeria.Item.Tool;
using ExposeProperty;

namespace Jalmeria.Village.Manager
{
    public class StockManager : ExposableMonobehaviour
    {

        /// <summary>
        /// Pairs a slot with its owning warehouse so the delivery cell can be derived from it.
        /// </summary>
        public class SlotInfo
        {
            public Warehouse warehouse;
            public StorageSlot slot;
        }


        public SlotInfo GetSlotInfo(ItemOnMap itemOnMap)
        {
            return GetSlotInfo(itemOnMap.item, new List<StorageSlot>());
        }

        /// <summary>
        /// A slot already tied to the item wins over an empty one; slots in excludeSlots are
        /// skipped in both searches.
        /// </summary>
        private SlotInfo GetSlotInfo(Item.Item item, List<StorageSlot> excludeSlots)
        {
            SlotInfo slot = GetStorageSlotWithItem(item, excludeSlots);
            if (slot == null)
            {
                slot = GetEmptyStorageSlot(excludeSlots);
            }
            return slot;
        }

        public MapCell GetStorageCell(ItemOnMap itemOnMap, bool affectItem)
        {
            // No slot for the item gives no cell.
            SlotInfo slot = GetSlotInfo(itemOnMap.item, null);
            // With affectItem the slot is claimed for this entity only if it holds none yet; a
            // slot already holding an entity keeps it.
            if (affectItem)
            {
                if (slot == null)
                {
                    Debug.LogError("Trying to affect item to storage cell but warehouses are full");
                    return null;
                }
                if (slot.slot.itemOnMap == null)
                {
                    slot.slot.itemOnMap = itemOnMap;
                }
            }
            return slot == null ? null : GetDestCell(slot.warehouse);
        }

        public SlotInfo GetStorageSlotWithExactItemOnMap(ItemOnMap itemOnMap)
        {
            foreach (Warehouse warehouse in Village.Instance.Warehouses)
            {
                foreach (StorageSlot slot in warehouse.storageSlots)
                {
                    if (slot.itemOnMap == itemOnMap)
                    {
                        return new SlotInfo { slot = slot, warehouse = warehouse };
                    }
                }
            }
            return null;
        }

        private SlotInfo GetStorageSlotWithItem(Item.Item item, List<StorageSlot> excludeSlots)
        {
            // Tools never match an existing slot, so GetSlotInfo falls through to an empty slot
            // and each tool takes a slot of its own.
            if (item != null && item.GetComponent<Tool>() != null)
            {
                return null;
            }
            foreach (Warehouse warehouse in Village.Instance.Warehouses)
            {
                foreach (StorageSlot slot in warehouse.storageSlots)
                {
                    // && binds tighter than ||: for a null item the slot must be empty and
                    // unreserved; otherwise it must be reserved for the item or hold it.
                    if (item == null && slot.Item == null && slot.reservedForItem == null || item != null && (slot.reservedForItem == item || slot.Item == item))
                    {
                        if (excludeSlots == null || !excludeSlots.Contains(slot))
                        {
                            return new SlotInfo { warehouse = warehouse, slot = slot };
                        }
                    }
                }
            }
            return null;
        }

        private SlotInfo GetEmptyStorageSlot(List<StorageSlot> excludeSlots)
        {
            return GetStorageSlotWithItem(null, excludeSlots);
        }

        private MapCell GetDestCell(Warehouse warehouse)
        {
            MapEntity warehouseMapEntity = warehouse.GetComponent<MapEntity>();
            // Delivery goes to the footprint cell with the largest x and y: a warehouse at (10,4)
            // that is 3 wide and 2 high gives cell (12,5).
            return Village.Instance.levelMap.GetCell(
                warehouseMapEntity.positionOnMap.x + warehouseMapEntity.physicsModel.Width - 1,
                warehouseMapEntity.positionOnMap.y + warehouseMapEntity.physicsModel.Height - 1);
        }

        private Vector2I GetDestPos(Warehouse warehouse)
        {
            MapEntity warehouseMapEntity = warehouse.GetComponent<MapEntity>();
            return new Vector2I(
                warehouseMapEntity.positionOnMap.x + warehouseMapEntity.physicsModel.Width - 1,
                warehouseMapEntity.positionOnMap.y + warehouseMapEntity.physicsModel.Height - 1);
        }

        public Vector2I GetDestPos(SlotInfo slotInfo)
        {
            return GetDestPos(slotInfo.warehouse);
        }

        public void FlyingItemMoveFinished(ItemOnMap itemOnMap, SlotInfo slotInfo)
        {
            itemOnMap.inWarehouse = true;
            // An empty slot, or one already given this entity, takes the arriving entity; otherwise
            // its quantity is added to the held one and the arriving entity is removed with a 1.5
            // second fade.
            if (slotInfo.slot.itemOnMap == null || slotInfo.slot.itemOnMap == itemOnMap)
            {
                slotInfo.slot.itemOnMap = itemOnMap;
                MapUtility.RemoveMapEntityWithFadeOut(itemOnMap.GetComponent<MapEntity>(), Village.Instance.levelMap, false, 1.5f);
            }
            else
            {
                slotInfo.slot.itemOnMap.quantity += itemOnMap.quantity;
                itemOnMap.quantity = 0;
                MapUtility.RemoveMapEntityWithFadeOut(itemOnMap.GetComponent<MapEntity>(), Village.Instance.levelMap, true, 1.5f);
            }
            // The tab selector redraws so the storage change shows at once.
            Village.Instance.tabSelector.UpdateDisplayedContent();
        }

        public bool CanStore(Item.Item item, int quantity)
        {
            return CanStore(new Item.Item[] { item }, new int[] { quantity });
        }

        /// <summary>
        /// Each found slot is excluded for the following items, so every entry needs a distinct
        /// slot: two entries of the same item fit only if two slots hold or can take it.
        /// </summary>
        public bool CanStore(Item.Item[] items, int[] quantities)
        {
            List<StorageSlot> excludeSlots = new List<StorageSlot>();
            for (int i = 0; i < items.Length; i++)
            {
                SlotInfo slot = GetSlotInfo(items[i], excludeSlots);
                if (slot == null)
                {
                    return false;
                }
                excludeSlots.Add(slot.slot);
            }
            return true;
        }

        /// <summary>
        /// Full means no empty unreserved slot is left, even if slots holding items remain.
        /// </summary>
        public bool IsStorageFull()
        {
            return GetEmptyStorageSlot(null) == null;
        }

        /// <summary>
        /// Frees the slot holding exactly this entity, if any, so the equipped entity no longer
        /// counts as stored there.
        /// </summary>
        public void ToolEquipped(ItemOnMap itemOnMap)
        {
            SlotInfo slotInfo = GetStorageSlotWithExactItemOnMap(itemOnMap);
            StorageSlot storageSlot = slotInfo != null ? slotInfo.slot : null;
            if (storageSlot != null)
            {
                storageSlot.itemOnMap = null;
            }
        }


        public void Init()
        {

        }


        /// <summary>
        /// Overwrites the slot's held entity without checking what was there.
        /// </summary>
        public void AddItem(ItemOnMap itemOnMap, SlotInfo slotInfo)
        {
            slotInfo.slot.itemOnMap = itemOnMap;
        }
    }
}

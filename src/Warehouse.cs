/*
 * Storage for a building. A Warehouse holds a fixed array of StorageSlots, each either empty or
 * holding one ItemOnMap, and its counts come from which slots hold an item.
 */
using Jalmeria.Attribute;
using Jalmeria.Item;
using Jalmeria.Map;
using Jalmeria.Recipe;
using UnityEngine;

namespace Jalmeria
{
    namespace Building
    {
        [System.Serializable]
        public class StorageSlot
        {
            public ItemOnMap itemOnMap = null;      // Storable item (such as Iron Ore, Wood, Corn, ... - holding the quantity in its corresponding Item component)
            /// <summary>
            /// Not serialized, so a reservation does not survive saving. Neither Used nor the
            /// Warehouse counts look at it.
            /// </summary>
            [System.NonSerialized]
            public Item.Item reservedForItem = null;

            public StorageSlot() { }

            public Item.Item Item
            {
                get
                {
                    return itemOnMap == null ? null : itemOnMap.item;
                }
            }


            /// <summary>
            /// A slot that is reserved but holds no item counts as unused.
            /// </summary>
            public bool Used
            {
                get
                {
                    return itemOnMap != null;
                }
            }
        }


        [DisallowMultipleComponent]
        [RequireComponent(typeof(Building))]
        public class Warehouse : MonoBehaviour
        {
            [FieldToSave]
            public StorageSlot[] storageSlots;

            public int TotalSlotCount
            {
                get
                {
                    return storageSlots.Length;
                }
            }


            public int OccupiedSlotCount
            {
                get
                {
                    // Counted by a full scan on each access; EmptySlotCount scans again through
                    // this property.
                    int count = 0;
                    foreach (StorageSlot slot in storageSlots)
                    {
                        if (slot.itemOnMap != null)
                            ++count;
                    }
                    return count;
                }
            }


            public int EmptySlotCount
            {
                get
                {
                    return TotalSlotCount - OccupiedSlotCount;
                }
            }



            /// <summary>
            /// Returns the lowest-index slot with no item, even one with a reservation; null when
            /// every slot is filled.
            /// </summary>
            public StorageSlot GetFirstEmptySlot()
            {
                for (int slotIndex = 0; slotIndex < storageSlots.Length; slotIndex++)
                {
                    if (storageSlots[slotIndex].itemOnMap == null)
                        return storageSlots[slotIndex];
                }
                return null;
            }
        }
    }
}

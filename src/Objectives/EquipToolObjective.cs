/*
 * Objective completed when the village reports an equipped-tool change to a matching item,
 * listening only between Enable and Disable.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class EquipToolObjective : Objective
    {
        /// <summary>
        /// Tool the player must equip; left null, any equipped tool completes the objective.
        /// </summary>
        public Item.Item item;

        public override void Enable()
        {
            Village.Village.Instance.onEquippedToolChanged += OnEquippedToolChanged;
        }

        public override void Disable()
        {
            Village.Village.Instance.onEquippedToolChanged -= OnEquippedToolChanged;
        }

        private void OnEquippedToolChanged(Item.ItemInstance itemInstance)
        {
            // A null instance, such as a tool being removed, never completes it.
            if (itemInstance != null)
            {
                if (item == null || item == itemInstance.item)
                {
                    Completed = true;
                }
            }
        }
    }
}

/*
 * Count objective for how many of one specific item the village holds, rechecked on every village
 * item change.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class ExactItemInStockObjective : ObjectiveWithCount
    {
        public Item.Item item;

        public override void Enable()
        {
            Village.Village.Instance.onVillageItemsChanged += CheckCompleted;
        }

        public override void Disable()
        {
            Village.Village.Instance.onVillageItemsChanged -= CheckCompleted;
        }

        public override int GetCurrentValue()
        {
            // The quantity field of the availability result is the current value compared with
            // goalValue.
            return Recipe.RecipeUtility.FindAvailableItems(Village.Village.Instance.GetItemInstances(true), item).quantity;
        }
    }
}

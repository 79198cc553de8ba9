/*
 * Count objective comparing the village's available food quantity with goalValue, rechecked
 * whenever village items change.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class FoodInStockObjective : ObjectiveWithCount
    {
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
            return Village.Village.Instance.GetAvailableFoodQuantity();
        }
    }
}

/*
 * Count objective for a material category: the current value is the largest available quantity
 * among the items that satisfy that category.
 */
using UnityEngine;
using Jalmeria.Recipe;
using Jalmeria.Item.Material;

namespace Jalmeria.Objectives {
    public class ItemOfCategInStockObjective : ObjectiveWithCount
    {
        public MaterialCategory materialCategory;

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
            // A one-unit requirement for the category, with referenceItem off, matches every
            // stocked item of that category.
            MaterialRequirement materialRequirement = new MaterialRequirement();
            materialRequirement.category = materialCategory;
            materialRequirement.referenceItem = false;
            materialRequirement.quantity = 1;

            var available = RecipeUtility.FindAvailableItems(Village.Village.Instance.GetItemInstances(true), materialRequirement);
            int max = 0;
            // The largest single entry is kept rather than a sum, so entries of 3 and 5 give 5,
            // not 8; no entries give 0.
            foreach (var item in available)
            {
                max = Mathf.Max(max, item.quantity);
            }
            return max;
        }
    }
}

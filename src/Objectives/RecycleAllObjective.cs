/*
 * Objective completed when no recyclable building elements remain on the map, rechecked on every
 * village item change.
 */
using UnityEngine;
using Jalmeria.Recipe;
using Jalmeria.Building;

namespace Jalmeria.Objectives {
    public class RecycleAllObjective : RemainingQtyObjective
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
            int quantity = 0;
            Recyclable[] recyclables = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Recyclable>();

            foreach (Recyclable recyclable in recyclables)
            {
                // Only recyclables that are building elements and not marked for destruction count
                // as remaining.
                if (recyclable.GetComponent<BuildingElementEntity>() != null && !recyclable.GetComponent<Map.MapEntity>().MarkedForDestroy)
                {
                    quantity++;
                }
            }
            return quantity;
        }
    }
}

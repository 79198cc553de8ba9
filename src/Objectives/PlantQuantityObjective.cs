/*
 * Count objective for the number of living plants on the map that are not marked for destruction.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class PlantQuantityObjective : ObjectiveWithCount
    {
        public override void Enable()
        {
            // Rechecked both on each new turn and on item changes, so growth or death between
            // turns is seen.
            Village.Village.Instance.onNewTurn += CheckCompleted;
            Village.Village.Instance.onVillageItemsChanged += CheckCompleted;
        }

        public override void Disable()
        {
            Village.Village.Instance.onNewTurn -= CheckCompleted;
            Village.Village.Instance.onVillageItemsChanged -= CheckCompleted;
        }

        public override int GetCurrentValue()
        {
            int quantity = 0;
            Map.Plant.Plant[] planters = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Map.Plant.Plant>();

            foreach (Map.Plant.Plant planter in planters)
            {
                // Dead plants and ones already marked for destruction are excluded from the count.
                if (planter.alive && !planter.GetComponent<Map.MapEntity>().MarkedForDestroy)
                {
                    quantity++;
                }
            }
            return quantity;
        }
    }
}

/*
 * Counts the map's plants that are big trees, alive and not marked for destroy. It re-checks
 * completion on every new turn and whenever the village's items change.
 */
using Jalmeria.Map.Plant;
using Jalmeria.Map;

namespace Jalmeria.Objectives
{
    public class BigTreeObjective : ObjectiveWithCount
    {
        public override void Enable()
        {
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
            int count = 0;
            // Every call scans all plants on the map, so the cost grows with the plant count.
            Plant[] plants = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Plant>();
            foreach (Plant plant in plants)
            {
                if (plant.bigTree && plant.alive && !plant.GetComponent<MapEntity>().MarkedForDestroy)
                {
                    count++;
                }
            }
            return count;
        }
    }
}

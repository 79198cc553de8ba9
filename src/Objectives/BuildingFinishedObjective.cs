/*
 * Counts the finished buildings whose prefab is buildingPrefab, and re-checks after each
 * construction completes.
 */
using Jalmeria.Building;

namespace Jalmeria.Objectives
{
    public class BuildingFinishedObjective : ObjectiveWithCount
    {
        public Building.Building buildingPrefab;

        public override void Enable()
        {
            Village.Village.Instance.onBuildingConstructionFinished += OnBuildingConstructionFinished;
        }

        public override void Disable()
        {
            Village.Village.Instance.onBuildingConstructionFinished -= OnBuildingConstructionFinished;
        }

        private void OnBuildingConstructionFinished(Building.Building building)
        {
            // The finished building itself is ignored; a full recount decides completion.
            CheckCompleted();
        }

        public override int GetCurrentValue()
        {
            int count = 0;
            // Returns 0 while the Village instance or its map is missing.
            if (Village.Village.Instance != null && Village.Village.Instance.levelMap != null)
            {
                Building.Building[] buildings = Village.Village.Instance.levelMap
                    .ListMapEntitiesWithComponent<Building.Building>();

                foreach (Building.Building building in buildings)
                {
                    // Buildings still under construction don't count.
                    if (building.prefab == buildingPrefab && !building.IsBeingBuilt())
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}

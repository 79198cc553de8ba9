/*
 * Completes when construction starts on any building whose prefab reference equals buildingPrefab.
 */
using Jalmeria.Building;

namespace Jalmeria.Objectives
{
    public class BuildingPlacedObjective : Objective
    {
        public Building.Building buildingPrefab;

        public override void Enable()
        {
            Village.Village.Instance.onBuildingConstructionStarted += OnBuildingPlaced;
        }

        public override void Disable()
        {
            Village.Village.Instance.onBuildingConstructionStarted -= OnBuildingPlaced;
        }

        private void OnBuildingPlaced(Building.Building building)
        {
            // The match is by reference, so instances of other prefabs are ignored.
            if (building.prefab == buildingPrefab)
            {
                Completed = true;
            }
        }
    }
}

/*
 * Tip that applies while no building on the map was made from buildingPrefab.
 */
using UnityEngine;
using Jalmeria.Building;
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class BuildingNotBuiltTip: AbstractTip
	{
        public Building.Building buildingPrefab;

        public override bool ConditionsMet()
        {
            Building.Building[] buildings = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Building.Building>();
            foreach (Building.Building building in buildings)
            {
                // Compared by prefab reference, so a single built instance of that prefab is
                // enough to suppress the tip.
                if (building.prefab == buildingPrefab)
                {
                    return false;
                }
            }
            return true;
        }
	}
}

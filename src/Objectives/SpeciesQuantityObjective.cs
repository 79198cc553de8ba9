/*
 * Count objective for the number of distinct plant species among living plants not marked for
 * destruction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Objectives {
    public class SpeciesQuantityObjective : ObjectiveWithCount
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
            List<Map.PlantSpecies> species = new List<Map.PlantSpecies>();
            Map.Plant.Plant[] planters = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Map.Plant.Plant>();

            foreach (Map.Plant.Plant planter in planters)
            {
                // Each species counts once, so three living plants of two species give 2.
                if (!species.Contains(planter.species) && planter.alive && !planter.GetComponent<Map.MapEntity>().MarkedForDestroy)
                {
                    species.Add(planter.species);
                }
            }
            return species.Count;
        }
    }
}

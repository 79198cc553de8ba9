/*
 * A fishing building catches the species listed in allowedProducts from fish zones within
 * areaRadius of its centre. The zones are found once, on first use, and grouped by species in the
 * same order as allowedProducts. Each iteration sets the catch for each species from the fish left
 * in those zones, the selected villager's skill bonus and a cap. It then takes the fish one at a
 * time from random zones that still hold any.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalmeria.Map;
using Jalmeria.Item;
using Jalmeria.Village;
using Jalmeria.UI.VillagerUI;

namespace Jalmeria.Building
{
    public class FishingBuilding : FarmingBuilding {

        public float areaRadius;
        public int maxFishQtyInOneHour;
        public float fishQtyInAreaToQtyFishedFactor;

        /// <summary>
        /// Zone lists for each species, indexed like allowedProducts. The field stays null until it
        /// is first read through FishZones.
        /// </summary>
        private List<FishZone>[] fishZones;
        //The products for a fishing dock are all the fish species in the area that can be fished using a fishing dock.
        public ItemOnMap[] allowedProducts;

        private List<FishZone>[] FishZones
        {
            get
            {
                if (fishZones == null)
                {
                    InitFishZones();
                }
                return fishZones;
            }
        }

        public override ItemOnMap[] GetProducts()
        {
            return allowedProducts;
        }

        public override int[] GetIterationQuantities(out Vector2I sourcePosition) {
            sourcePosition = MapUtility.GetCenterPosition(GetComponent<MapEntity>());
            int[] fishQuantitiesInArea = GetFishQuantitiesInArea();
            int[] quantities = new int[fishQuantitiesInArea.Length];
            for (int i = 0; i < quantities.Length; i++)
            {
                // The catch is the fish in the area times the conversion factor and the skill
                // bonus, capped at maxFishQtyInOneHour. Example: 20 fish, factor 0.1 and bonus 1.5
                // give 3. Skill progress is read from the villager selected in VillagerSelector.
                float fishNumber = Mathf.Min(maxFishQtyInOneHour, fishQuantitiesInArea[i] * fishQtyInAreaToQtyFishedFactor * GetFishingFactor(Utility.GetProgress(VillagerSelector.Instance.SelectedVillager, skillRequirement.skill)));
                // The fractional part becomes one extra fish with that probability. Example: 2.4
                // gives 2, or 3 with a 40% chance.
                quantities[i] = Mathf.FloorToInt(fishNumber) + (Random.Range(0, 1f) < (fishNumber % 1) ? 1 : 0);
                List<FishZone> availableFishZones = new List<FishZone>();
                foreach (FishZone fishZone in FishZones[i])
                {
                    if (fishZone.CurrentFishQuantity > 0)
                    {
                        availableFishZones.Add(fishZone);
                    }
                }
                // The catch stops early when zones run out, so no more fish are returned than
                // the zones hold.
                quantities[i] = Mathf.Min(quantities[i], fishQuantitiesInArea[i]);
                for (int j = 0; j < quantities[i] && availableFishZones.Count > 0; j++)
                {
                    // Each fish comes from a random zone that is not empty, and a zone leaves the
                    // pool once it is emptied.
                    FishZone fishZone = availableFishZones[Random.Range(0, availableFishZones.Count)];
                    fishZone.ConsumeOne(Village.Village.Instance.levelMap);
                    if (fishZone.CurrentFishQuantity == 0)
                    {
                        availableFishZones.Remove(fishZone);
                    }
                }
            }
            return quantities;
        }

        private int[] GetFishQuantitiesInArea()
        {
            // Totals the current fish for each species over that species' zones.
            int[] quantities = new int[allowedProducts.Length];
            for (int i = 0; i < FishZones.Length; i++)
            {
                foreach (FishZone fishzone in FishZones[i])
                {
                    quantities[i] += fishzone.CurrentFishQuantity;
                }
            }
            return quantities;
        }

        private float GetFishingFactor(float progress)
        {
            // Progress is floored to a level. If there is no bonus at that level, the factor is 1.
            FishSkillBonus factors = Utility.GetSkillBonus<FishSkillBonus>(skillRequirement.skill, Mathf.FloorToInt(progress));
            if (factors == null)
            {
                return 1f;
            }
            return factors.fishingFactor;
        }

        public override bool IsActive()
        {
            return true;
        }

        private void InitFishZones()
        {
            LevelMap levelMap = Village.Village.Instance.levelMap;
            Vector2I pos = GetComponent<MapEntity>().CenterPos;

            fishZones = new List<FishZone>[allowedProducts.Length];
            for (int i = 0; i < fishZones.Length; i++)
            {
                fishZones[i] = new List<FishZone>();
            }

            // Scans the square around the centre and keeps the cells inside the circle. Example:
            // areaRadius 2.5 scans offsets -2 to 2; cell (2,1) is inside since 5 <= 6.25, and
            // (2,2) is outside since 8 > 6.25.
            for (int relativeX = -(int)areaRadius; relativeX <= areaRadius; relativeX++)
            {
                for (int relativeY = -(int)areaRadius; relativeY <= areaRadius; relativeY++)
                {
                    if (relativeX * relativeX + relativeY * relativeY <= areaRadius * areaRadius)
                    {
                        Vector2I newPos = new Vector2I(pos.x + relativeX, pos.y + relativeY);
                        if (levelMap.IsValidPosition(newPos))
                        {
                            List<FishZone> fishZonesAtPos = levelMap.GetEntityComponentsAtPos<FishZone>(newPos);
                            foreach (FishZone fishZone in fishZonesAtPos)
                            {
                                // Zones fishing an item not in allowedProducts are skipped, and a
                                // zone found on several cells is added only once.
                                int index = Utility.IndexOf(allowedProducts, fishZone.fishedItem);
                                if (index != -1 && !fishZones[index].Contains(fishZone))
                                {
                                    fishZones[index].Add(fishZone);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Runs a wind storm over the village in timed stages chained by DOTween callbacks and
 * MonoBehaviour.Invoke. Execute raises the shared wind strength from zero. When it peaks,
 * FullStrengthReached picks which struck buildings lose structure and which plants fall, then
 * spreads their destruction over one computed duration. After that duration, the wind fades out,
 * and EndStorm hands control back through the callback stored by Execute. The caller's lists of
 * damaged icons and destroyed prefabs are filled along the way for its report.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using Jalmeria.Building;
using Jalmeria.Map;
using Jalmeria.Map.Wind;
using Jalmeria.Village;
using Jalmeria.Village.Manager;

namespace Jalmeria.Storm
{
	public class WindStorm: AbstractStorm
	{
        /// <summary>
        /// Storm strength: subtracted from each building's wind resistance to get structure damage,
        /// and returned by GetStrength to pick how often plants fall.
        /// </summary>
        public int windDamage;

        [EventRef]
        public string windSound;

        /// <summary>
        /// Given to the wind manager and to each falling plant, so trees topple the way the wind
        /// blows.
        /// </summary>
        public int direction = 1;

        /// <summary>
        /// Scales the peak wind strength reached by the opening tween and the force given to
        /// falling plants and destroyed buildings.
        /// </summary>
        public float windSpeedMultiplier = 1f;

        /// <summary>
        /// Durations in seconds for the destruction phase; with no building destroyed it lasts at
        /// most IDEAL_STORM_DURATION and at least MIN_STORM_DURATION, capped by the plant count.
        /// </summary>
        private const int MIN_STORM_DURATION = 2, IDEAL_STORM_DURATION = 4;

        private const int MAX_DURATION_PER_PLANT_DESTRUCTION = 1;

        /// <summary>
        /// Per destroyed building, the phase lasts between half a second and one second, so many
        /// buildings stretch it beyond the ideal four seconds.
        /// </summary>
        private const float MIN_DURATION_PER_BUILDING_DESTRUCTION = .5f;
        private const float MAX_DURATION_PER_BUILDING_DESTRUCTION = 1f;

        private const float OPENING_TRANSITION_DURATION = 2f, CLOSING_TRANSITION_DURATION = 5f;

        /// <summary>
        /// Delay between two plant removals, set once in FullStrengthReached and reused by every
        /// rescheduled PlantDestructionSequence.
        /// </summary>
        private float pauseBetweenPlantDestructions;

        private float pauseBetweenBuildingDestructions;

        /// <summary>
        /// Work queues filled in FullStrengthReached and drained one random entry at a time by the
        /// two destruction sequences.
        /// </summary>
        private List<MapEntity> plantsToDestroy;

        private List<Building.Building> buildingsToDestroy;

        /// <summary>
        /// Lists owned by the caller and passed to Execute; the storm only appends to them.
        /// </summary>
        private List<Sprite> damagedBuildingIcons;

        private List<Building.Building> destroyedBuildingPrefabs;

        /// <summary>
        /// Stored until EndStorm, which invokes it after the closing tween, so the caller learns
        /// when the whole storm has finished.
        /// </summary>
        private TweenCallback callback;

        public override void Execute(TweenCallback callback, List<Sprite> damagedBuildingIcons, List<Building.Building> destroyedBuildingPrefabs)
        {
            // Fields are stored before the opening tween starts, because later stages run from
            // tween and Invoke callbacks with no arguments.
            this.callback = callback;
            this.damagedBuildingIcons = damagedBuildingIcons;
            this.destroyedBuildingPrefabs = destroyedBuildingPrefabs;
            
            Village.Village.Instance.windManager.SetWindSound(windSound);
            WindManager windManager = Village.Village.Instance.windManager;
            windManager.SetEnabledOnMap(true);
            windManager.direction = direction;
            // Resetting to zero first makes every storm ramp up from calm over
            // OPENING_TRANSITION_DURATION.
            windManager.Strength = 0f;
            TweenWindStrength(1f*windSpeedMultiplier, OPENING_TRANSITION_DURATION, FullStrengthReached);
        }

        private void TweenWindStrength(float endValue, float duration, TweenCallback callback)
        {
            WindManager windManager = Village.Village.Instance.windManager;
            // Tweens the shared wind strength through a getter/setter pair with InOutSine easing
            // and runs the given callback when the tween ends; both the opening and the closing
            // transition use it.
            DOTween.To(() => windManager.Strength, x => windManager.Strength = x, endValue, duration).SetEase(Ease.InOutSine).OnComplete(callback);
        }

        private void FullStrengthReached()
        {
            // The lists are created before the try block so that, if scanning throws, the timing
            // code below still runs on whatever was collected, and the storm still reaches its
            // end.
            plantsToDestroy = new List<MapEntity>();
            buildingsToDestroy = new List<Building.Building>();
            try
            {
                LevelMap levelMap = Village.Village.Instance.levelMap;
                // Cells sheltered from the wind are worked out once per storm and reused for every
                // entity's struck test.
                int[][] blockedWindMap = WindManager.CalculateBlockedWindMap(levelMap);
                IAffectedByWind[] affectedByWindEntities = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<IAffectedByWind>();
                foreach (IAffectedByWind affectedByWind in affectedByWindEntities)
                {
                    if (WindManager.IsStruckByWind(affectedByWind, blockedWindMap))
                    {
                        MapEntity mapEntity = (affectedByWind as MonoBehaviour).GetComponent<MapEntity>();
                        if (mapEntity is Building.Building)
                        {
                            Building.Building building = mapEntity as Building.Building;
                            if (building.buildingProcess.windResistance != -1) // Can't be destroyed with a windResistance set to -1
                            {
                                // Example: windDamage 3 against resistance 1 gives 2; a building
                                // with structure 5 drops to 3 and plays its damaged sound, while
                                // one with structure 2 drops to 0 and is queued for destruction.
                                int finalDamage = Mathf.Max(0, windDamage - building.buildingProcess.windResistance);
                                if (finalDamage > 0)
                                {
                                    building.CurrentStructure = Mathf.Max(0, building.CurrentStructure - finalDamage);

                                    // Every damaged building adds its icon, destroyed ones
                                    // included, so the caller's damage count covers both.
                                    damagedBuildingIcons.Add(building.icon);
                                    if (building.CurrentStructure == 0)
                                    {
                                        buildingsToDestroy.Add(building);
                                        // Structure is set to 0 here, but the building object
                                        // itself is removed later by BuildingDestructionSequence.
                                        destroyedBuildingPrefabs.Add(building.prefab);
                                    }
                                    else
                                    {
                                        FMODUnity.RuntimeManager.PlayOneShot(building.buildingProcess.buildingDamagedSound);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any struck entity that is not a Building is handled as a plant.
                            bool destroyPlant;
                            // Strength is windDamage: 2 fells a plant one time in four, 3 one time
                            // in two, 4 and above always, any lower value never.
                            switch (GetStrength())
                            {
                                case 2:
                                    destroyPlant = UnityEngine.Random.Range(0, 4) == 0;
                                    break;
                                case 3:
                                    destroyPlant = UnityEngine.Random.Range(0, 2) == 0;
                                    break;
                                case 4:
                                    destroyPlant = true;
                                    break;
                                default:
                                    destroyPlant = GetStrength() > 4;
                                    break;
                            }
                            if (destroyPlant)
                            {
                                plantsToDestroy.Add(mapEntity);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("Catched exception in WindStorm execution, step 2 : " + e);
            }

            
            float destructionSequenceDuration;
            if (buildingsToDestroy.Count > 0)
            {
                // Example: 3 buildings give Max(4, 1.5) = 4, then Min(4, 3) = 3 seconds; 10
                // buildings give Max(4, 5) = 5, then Min(5, 10) = 5 seconds.
                destructionSequenceDuration = Mathf.Min(Mathf.Max(IDEAL_STORM_DURATION, MIN_DURATION_PER_BUILDING_DESTRUCTION * buildingsToDestroy.Count), MAX_DURATION_PER_BUILDING_DESTRUCTION * buildingsToDestroy.Count);
            }
            else
            {
                // With no building destroyed, the phase lasts 4 seconds capped by the plant count:
                // 2 plants give 2 seconds, and 0 plants give 0, so the wind starts fading straight
                // away.
                destructionSequenceDuration = Mathf.Min(Mathf.Max(IDEAL_STORM_DURATION, MIN_STORM_DURATION), plantsToDestroy.Count);
            }
            if (plantsToDestroy.Count > 0)
            {
                // Dividing by count + 1 puts the last removal one pause before the phase ends; for
                // example, 2 plants over 2 seconds fall at about 0.67 s and 1.33 s.
                pauseBetweenPlantDestructions = destructionSequenceDuration / (plantsToDestroy.Count + 1);
                // Invoke finds methods by name as a string, so renaming any of these scheduled
                // methods stops them from being called without a compile error.
                Invoke("PlantDestructionSequence", pauseBetweenPlantDestructions);
            }
            if (buildingsToDestroy.Count > 0)
            {
                // Player interaction is blocked and the camera follows smoothly only while
                // buildings are being destroyed; TweenWindAndEndStorm restores both.
                InteractionManager.Instance.SetAllInteractionsPermitted(false);
                MainCamera.Instance.smoothMapEntityFollowing = true;

                pauseBetweenBuildingDestructions = destructionSequenceDuration / (buildingsToDestroy.Count + 1);
                Invoke("BuildingDestructionSequence", pauseBetweenBuildingDestructions);
            }
            // Plant and building sequences run side by side on their own pauses; this call ends
            // the phase after the shared duration whatever state they are in.
            Invoke("TweenWindAndEndStorm", destructionSequenceDuration);
        }

        private void PlantDestructionSequence()
        {
            try
            {
                // Taking a random entry and removing it makes plants fall in random order, each
                // one only once.
                MapEntity entityToDestroy = plantsToDestroy[UnityEngine.Random.Range(0,plantsToDestroy.Count)];
                plantsToDestroy.Remove(entityToDestroy);
                Fallable fallable = entityToDestroy.GetComponent<Fallable>();
                if (fallable != null)
                {
                    // Plants that can fall topple in the storm direction; any other plant is
                    // removed from the map with a 1.5 second fade-out.
                    Utility.Fall(fallable, direction, windSpeedMultiplier);
                }
                else
                {
                    MapUtility.RemoveMapEntityWithFadeOut(entityToDestroy, Village.Village.Instance.levelMap, true, 1.5f);
                }
                
                // Reschedules itself until the queue is empty, so each run removes exactly one
                // plant.
                if (plantsToDestroy.Count > 0)
                {
                    Invoke("PlantDestructionSequence", pauseBetweenPlantDestructions);
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("Catched exception in WindStorm execution, step 3A : " + e);
            }
        }

        private void BuildingDestructionSequence()
        {
            try
            {
                Building.Building buildingToDestroy = buildingsToDestroy[UnityEngine.Random.Range(0,buildingsToDestroy.Count)];
                // The camera target is set before the building is destroyed, so the view moves to
                // each building as it goes down.
                MainCamera.Instance.followedPosition = (Vector2)MainCamera.GetEntityTransform(buildingToDestroy).position;
                buildingsToDestroy.Remove(buildingToDestroy);
                DestroyBuilding(buildingToDestroy);

                if (buildingsToDestroy.Count > 0)
                {
                    Invoke("BuildingDestructionSequence", pauseBetweenBuildingDestructions);
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("Catched exception in WindStorm execution, step 3B : " + e);
            }
        }

        private void TweenWindAndEndStorm()
        {
            // The closing tween runs for five seconds, but camera and interaction are restored at
            // once rather than after the wind has calmed.
            TweenWindStrength(0f, CLOSING_TRANSITION_DURATION, EndStorm);
            MainCamera.Instance.followedPosition = null;
            InteractionManager.Instance.SetAllInteractionsPermitted(true);
            MainCamera.Instance.StopFollowingMapEntity();
        }

        private void EndStorm()
        {
            // Wind is turned off on the map before the caller's callback runs, so the caller
            // resumes with no wind showing.
            Village.Village.Instance.windManager.SetEnabledOnMap(false);
            callback.Invoke();
        }

        private void DestroyBuilding(Building.Building building)
        {
            building.DestroyBuilding(windSpeedMultiplier);
        }

        private int GetEntitiesToFallCount(int fallableEntitiesCount)
        {
            // Returns a tenth of the count, capped at 10: 35 gives 3, 9 gives 0, and 250 gives 10.
            return Mathf.Min(fallableEntitiesCount/10, 10);
        }

        public override string GetStormTypeLangKey()
        {
            // Returns the localization key of the Wind entry in the storm-type category, which
            // storm reports can translate later.
            return Localization.LocalizationManager.Instance.GetKey("Wind", Localization.LocalizationManager.TranslationCateg.StormType);
        }

        public override int GetStrength()
        {
            return windDamage;
        }
	}
}

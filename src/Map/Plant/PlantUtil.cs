/*
 * Advances every map entity by one turn. For each entity, in order, it spawns new entities,
 * applies replacements tied to year periods, applies replacements tied to elapsed turns, refreshes
 * seasonal renderers on the first day of a season, and updates the snowy look. Replacements go
 * through `ChangeEntityIfPossible`, which checks placement with `CanAddEntity` and builds the
 * successor with `AddNextEntity`. `AddNextEntity` keeps the successor's center, skin and timers
 * aligned with the entity it replaces. Each stage catches and logs its own exceptions, so a
 * failure skips only that stage for that entity.
 */
using Jalmeria.Map.Animation;
using Jalmeria.Map.Renderer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    public static class PlantUtil
    {

        /// <summary>
        /// An entity counts as snowy when the altitude at its center cell is at or above the
        /// current snow line.
        /// </summary>
        public static bool IsSnowy(MapEntity mapEntity, LevelMap levelMap)
        {
            return levelMap.GetAltitude(MapUtility.GetCenterPosition(mapEntity)) >= GetMinSnowAltitude(levelMap);
        }

        /// <summary>
        /// Outside winter the result stays at 1000. In winter it depends on the day of the season:
        /// day 0 gives 32, days 1 and 3 give 16, day 2 gives -32, and any other day keeps 1000.
        /// </summary>
        public static int GetMinSnowAltitude(LevelMap levelMap)
        {
            int snowAltitude = 1000; //sun
            if (levelMap.calendar.Season == Climate.Season.WINTER)
            {
                switch (levelMap.calendar.DayOfSeason)
                {
                    case 0: snowAltitude = 32; break;
                    case 1: case 3: snowAltitude = 16; break;
                    case 2: snowAltitude = -32; break;
                }
            }
            return snowAltitude;
        }

        /// <summary>
        /// `stuckOnSameDay` skips spawning and timed replacements; together with `initialization`
        /// it still allows period replacements and the seasonal renderer refresh. The snow update
        /// runs in every mode. `fade` chooses faded or instant adds and removals.
        /// </summary>
        public static void ProcessNewTurn(LevelMap levelMap, bool stuckOnSameDay = false, bool initialization = false, bool fade = true)
        {

            // Seasonal renderers are refreshed only on the first day of a season.
            bool hasToUpdateWintersRenderers = levelMap.calendar.DayOfSeason == 0;
            bool snowActivated = true;

            // Computed once per turn, so every entity is compared against the same snow line.
            int snowAltitude = GetMinSnowAltitude(levelMap);

            // Works on a snapshot, so entities added during this turn are processed only from the
            // next turn on.
            List<MapEntity> mapEntities = Utility.FilterNonDestroyedMapEntities(levelMap.GetEntities());

            for (int entityIndex = 0; entityIndex < mapEntities.Count; entityIndex++) //do not iterate on live collection
            {

                try
                {

                    MapEntity mapEntity = mapEntities[entityIndex];
                    Vector2I mapEntityPosition = MapUtility.GetCenterPosition(mapEntity);
                    // Also used to set the snowy state of new spawns and replacements.
                    bool snowy = levelMap.GetAltitude(mapEntityPosition) >= snowAltitude;

                    if (!stuckOnSameDay)
                    {
                        #region Entity spawn
                        try
                        {
                            EntitySpawner es = mapEntity.GetComponent<EntitySpawner>();

                            if (es != null && es.spawnPeriod.IsIn(levelMap.calendar.DayOfYear, levelMap.climate))
                            {
                                List<MapCell> suitableCells = new List<MapCell>();
                                // Scans the bounding square and keeps cells inside the circle; for
                                // a radius of 1.5 the loop runs from -1 to 1, and all nine cells
                                // pass because the corners give 2 <= 2.25.
                                for (int i = -(int)es.radius; i <= (int)es.radius; i++)
                                {
                                    for (int j = -(int)es.radius; j <= (int)es.radius; j++)
                                    {
                                        if (i * i + j * j <= es.radius * es.radius)
                                        {
                                            MapCell mapCell = levelMap.GetCellIfPossible(mapEntityPosition.x + i, mapEntityPosition.y + j);
                                            if (es.spawn == null)
                                            {
                                                Debug.Log(es + " has null spawn");
                                            }
                                            if (mapCell != null && CanAddEntity(es.spawn, mapCell.Position, levelMap))
                                            {
                                                suitableCells.Add(mapCell);
                                            }
                                        }
                                    }
                                }
                                // For example, 5 suitable cells at 0.3 each give 1.5, so one spawn
                                // happens always and a second happens with a 50% chance.
                                float amount = suitableCells.Count * es.amount;
                                float intAmount = Mathf.FloorToInt(amount);
                                amount -= intAmount;
                                if (amount > 0 && UnityEngine.Random.Range(0f, 1f) < amount)
                                {
                                    intAmount++;
                                }
                                for (int i = 0; i < intAmount; i++)
                                {
                                    MapCell cell = suitableCells[UnityEngine.Random.Range(0, suitableCells.Count)];
                                    // The chosen cell is removed so two spawns of the same turn
                                    // never land in the same cell.
                                    suitableCells.Remove(cell);
                                    MapEntity instantiatedMapEntity = MapUtility.InstantiateMapEntity(es.spawn, levelMap);
                                    MapEntityRenderer mer = instantiatedMapEntity.GetComponent<MapEntityRenderer>();
                                    if (mer != null && mer.HasSnowyVersion(levelMap))
                                    {
                                        mer.snowy = snowy;
                                    }
                                    if (fade)
                                    {
                                        MapUtility.AddMapEntityWithFadeIn(instantiatedMapEntity, levelMap, cell.Position);
                                    }
                                    else
                                    {
                                        levelMap.AddEntity(instantiatedMapEntity, cell.I, cell.J);
                                    }
                                    // Starts the timers of the new entity's `ChangingWithTime`
                                    // components at the current turn.
                                    Utility.InitChangingWithTimes(instantiatedMapEntity, levelMap.calendar.turn);

                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Error in PlantUtil.ProcessNewTurn -> Spawn" + e.StackTrace);
                        }
                        #endregion
                    }

                    bool entityChanged = false;

                    //We go through all name changes scheduled year by year and change the entity if necessary
                    if (!stuckOnSameDay || initialization)
                    {
                        #region Changing in periods
                        try
                        {
                            ChangingInPeriod[] cips = mapEntity.GetComponents<ChangingInPeriod>();
                            // Stops at the first successful replacement, because later components
                            // belong to an entity that was just removed.
                            for (int i = 0; i < cips.Length && !entityChanged; i++)
                            {
                                MapEntity instantiatedEntity;
                                entityChanged = ChangeEntityIfPossible(cips[i].yearPeriod.IsIn(levelMap.calendar.DayOfYear, levelMap.climate), mapEntity, cips[i].replacementEntity, levelMap, levelMap.calendar.turn, fade, snowy, out instantiatedEntity);
                                if (entityChanged)
                                {
                                    // Continues with the successor; this becomes null when the
                                    // replacement prefab is null, which is why the later stages
                                    // check for null.
                                    mapEntity = instantiatedEntity;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Error in PlantUtil.ProcessNewTurn -> ChangingInPeriod" + e.StackTrace);
                        }
                        #endregion
                    }

                    //We go through all name changes that use time difference and change the entity if needed
                    if (!stuckOnSameDay)
                    {
                        #region Changing with time
                        try
                        {
                            if (mapEntity != null)
                            {
                                Building.Building building = mapEntity.GetComponent<Building.Building>();
                                // Skipped after a replacement this turn, and skipped for buildings
                                // still under construction.
                                if (!entityChanged && (building == null || !building.IsBeingBuilt()))
                                {
                                    ChangingWithTime[] cwts = mapEntity.GetComponents<ChangingWithTime>();
                                    for (int i = 0; i < cwts.Length && !entityChanged; i++)
                                    {
                                        MapEntity instantiatedEntity;
                                        // Due once the delay has elapsed, for example
                                        // `appearanceTurn` 10 with a 16-turn delay fires at turn
                                        // 26.
                                        entityChanged = ChangeEntityIfPossible(cwts[i].appearanceTurn + cwts[i].DelayInTurn <= levelMap.calendar.turn, mapEntity, cwts[i].replacementEntity, levelMap, levelMap.calendar.turn, fade, snowy, out instantiatedEntity);
                                        if (entityChanged)
                                        {
                                            mapEntity = instantiatedEntity;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Error in PlantUtil.ProcessNewTurn -> ChangingWithTime" + e.StackTrace);
                        }
                        #endregion
                    }

                    //We find entities that are able to automatically update their renderer to a winter version
                    if (!stuckOnSameDay || initialization)
                    {
                        #region Winter renderer update
                        try
                        {
                            if (hasToUpdateWintersRenderers && !entityChanged && mapEntity != null)
                            {
                                SeasonalRenderer sr = mapEntity.GetComponent<SeasonalRenderer>();
                                if (sr != null)
                                {
                                    sr.UpdateRenderer(levelMap);
                                    // Marks the entity as handled.
                                    entityChanged = true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Error in PlantUtil.ProcessNewTurn -> Seasonal Renderer Update" + e.StackTrace);
                        }
                        #endregion
                    }

                    //We update the renderer with snow depending on how the plant has evolved
                    try
                    {
                        if (snowActivated && mapEntity != null)
                        {
                            MapEntityRenderer mer = mapEntity.GetComponent<MapEntityRenderer>();
                            // The renderer is rebuilt only when the snowy state actually flips, so
                            // unchanged entities are not redrawn every turn.
                            if (mer != null && mer.HasSnowyVersion(levelMap) && mer.snowy != snowy)
                            {
                                mer.snowy = snowy;
                                mer.UpdateRenderer(levelMap);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error in PlantUtil.ProcessNewTurn -> Snow update : " + e.StackTrace);
                    }

                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in PlantUtil with entity " + mapEntities[entityIndex] + " : " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// When `canChange` is false, nothing happens and the method returns false with a null out
        /// value. A null replacement skips the placement check, refreshes the old cell's renderers
        /// and removes the entity. Otherwise the successor is added before the old entity is
        /// removed. The old entity is passed to `CanAddEntity` so its own footprint does not block
        /// the successor.
        /// </summary>
        private static bool ChangeEntityIfPossible(bool canChange, MapEntity mapEntity, MapEntity replacementEntity, LevelMap levelMap, int turnNumber, bool fade, bool snowy, out MapEntity instantiatedEntity)
        {
            if (canChange)
            {
                if (replacementEntity == null || CanAddEntity(replacementEntity, GetNextEntityPosition(mapEntity, replacementEntity), levelMap, mapEntity))
                {
                    // A fade duration of 0 makes `AddNextEntity` add the entity instantly.
                    instantiatedEntity = AddNextEntity(replacementEntity, mapEntity, levelMap, turnNumber, snowy, fade ? MapEntityRenderer.DEFAULT_FADE_DURATION : 0);
                    if (fade)
                    {
                        MapUtility.RemoveMapEntityWithFadeOut(mapEntity, levelMap);
                    }
                    else
                    {
                        levelMap.RemoveEntity(mapEntity);
                    }
                    return true;
                }
            }
            instantiatedEntity = null;
            return false;
        }

        /// <summary>
        /// Checks, in order, that the footprint fits inside the square map of side `levelMap.size`,
        /// that there is no water, and that anything it overlaps is an `ItemOnMap`. For the bounds
        /// check, a 3-wide prefab at x 62 on a 64-cell map gives 65 &gt; 64 and is rejected.
        /// </summary>
        public static bool CanAddEntity(MapEntity mapEntityPrefab, Vector2I position, LevelMap levelMap, MapEntity replacedEntity = null)
        {
            if (position.x < 0 || position.y < 0 || position.x + mapEntityPrefab.physicsModel.Width > levelMap.size || position.y + mapEntityPrefab.physicsModel.Height > levelMap.size)
            {
                return false;
            }
            Plant plant = mapEntityPrefab.GetComponent<Plant>();
            if (plant != null)
            {
                // Plants test water at their center cell; any other entity tests only at its
                // origin cell.
                Vector2I plantCenterPosition = MapUtility.GetCenterPosition(mapEntityPrefab) + position;
                if (MapUtility.GetWaterHeight(plantCenterPosition, levelMap) > 0)
                {
                    return false;
                }
            }
            else if (MapUtility.GetWaterHeight(position, levelMap) > 0)
            {
                return false;
            }
            // `replacedEntity` is excluded from the collision check, so a successor may overlap
            // the entity it replaces.
            List<MapEntity> collidingEntities = MapUtility.GetCollidingEntities(levelMap, mapEntityPrefab, position.x, position.y, false, replacedEntity);
            foreach (MapEntity mapEntity in collidingEntities)
            {
                if (mapEntity.GetComponent<ItemOnMap>() == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps centers aligned. An old center of (10,10) with a new 3x3 footprint gives (9,9);
        /// with integer division a 4-wide footprint is shifted by 2.
        /// </summary>
        public static Vector2I GetNextEntityPosition(MapEntity oldEntity, MapEntity newEntity)
        {
            return MapUtility.GetCenterPosition(oldEntity) - new Vector2I(newEntity.physicsModel.Width / 2, newEntity.physicsModel.Height / 2);
        }

        /// <summary>
        /// With a prefab, this method instantiates and places a successor that inherits state from
        /// `oldEntity`. With a null prefab, it only refreshes the renderers at the old center and
        /// returns null.
        /// </summary>
        public static MapEntity AddNextEntity(MapEntity newEntityPrefab, MapEntity oldEntity, LevelMap levelMap, int turnNumber, bool snowy, float fadeInDuration = MapEntityRenderer.DEFAULT_FADE_DURATION)
        {
            if (newEntityPrefab != null)
            {
                MapEntity instantiatedMapEntity = MapUtility.InstantiateMapEntity(newEntityPrefab, levelMap);

                MapEntityRenderer mapEntityRenderer = instantiatedMapEntity.GetComponent<MapEntityRenderer>();
                if (mapEntityRenderer != null)
                {
                    if (mapEntityRenderer is SimpleRenderer)
                    {
                        SimpleRenderer newSimpleRenderer = mapEntityRenderer as SimpleRenderer;
                        SimpleRenderer oldSimpleRenderer = oldEntity.GetComponent<SimpleRenderer>();
                        if (oldSimpleRenderer != null)
                        {
                            // The old skin is kept when both graphics have the same skin count;
                            // otherwise a random skin is chosen.
                            newSimpleRenderer.skinIndex = GetNextEntitySkinIndex(oldSimpleRenderer, newSimpleRenderer);
                        }
                    }
                    if (mapEntityRenderer.HasSnowyVersion(levelMap))
                    {
                        mapEntityRenderer.snowy = snowy;
                    }
                }

                ChangingWithTime[] cwts = instantiatedMapEntity.GetComponents<ChangingWithTime>();
                foreach (ChangingWithTime cwt in cwts)
                {
                    ChangingWithTime oldCwt = GetChangingWithTime(oldEntity, cwt.code);
                    // Components with a matching code inherit the old start turn, so a growth
                    // timer continues across stages; the others start at `turnNumber`.
                    cwt.appearanceTurn = oldCwt == null ? turnNumber : oldCwt.appearanceTurn;
                }

                // Computed from the instantiated entity, which has the same footprint as the
                // prefab.
                Vector2I position = GetNextEntityPosition(oldEntity, instantiatedMapEntity);
                if (fadeInDuration > 0)
                {
                    MapUtility.AddMapEntityWithFadeIn(instantiatedMapEntity, levelMap, position, true, fadeInDuration);
                }
                else
                {
                    levelMap.AddEntity(instantiatedMapEntity, position.x, position.y);
                }

                return instantiatedMapEntity;
            }
            else
            {
                List<MapEntity> entitiesToModify = new List<MapEntity>();
                entitiesToModify.Add(oldEntity);

                // Refreshes every renderer at the old entity's center cell with the new snowy
                // state.
                List<MapEntityRenderer> mapEntityRenderers = levelMap.GetEntityComponentsAtPos<MapEntityRenderer>(MapUtility.GetCenterPosition(oldEntity));
                foreach (MapEntityRenderer mapEntityRenderer in mapEntityRenderers)
                {
                    if (mapEntityRenderer.HasSnowyVersion(levelMap))
                    {
                        mapEntityRenderer.snowy = snowy;
                    }
                    mapEntityRenderer.UpdateRenderer(levelMap);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the first component whose code matches, or null; a code with no characters
        /// returns null without searching.
        /// </summary>
        public static ChangingWithTime GetChangingWithTime(MapEntity mapEntity, string code)
        {
            if (code.Length > 0)
            {
                ChangingWithTime[] cwts = mapEntity.GetComponents<ChangingWithTime>();
                for (int i = 0; i < cwts.Length; i++)
                {
                    if (cwts[i].code.Equals(code))
                    {
                        return cwts[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// For example, going from 4 skins to 4 skins keeps index 2, while going from 4 skins to 3
        /// picks a random index in 0..2.
        /// </summary>
        public static int GetNextEntitySkinIndex(SimpleRenderer simpleRenderer, SimpleRenderer newSimpleRenderer)
        {
            int skinCount = newSimpleRenderer.graphics.SkinCount;
            if (skinCount == simpleRenderer.graphics.SkinCount)
            {
                return simpleRenderer.skinIndex;
            }
            return UnityEngine.Random.Range(0, skinCount);
        }
        /// <summary>
        /// A cell with no top soil layer has fertility 0 and is not fertilizable.
        /// </summary>
        public static float GetFertility(Vector2I position, LevelMap levelMap)
        {
            SoilLayer topSoilLayer = MapUtility.GetTopSoilLayer(levelMap, position);
            return topSoilLayer == null ? 0 : topSoilLayer.fertility;
        }

        public static bool IsFertilizable(Vector2I position, LevelMap levelMap)
        {
            SoilLayer topSoilLayer = MapUtility.GetTopSoilLayer(levelMap, position);
            return topSoilLayer == null ? false : topSoilLayer.fertilizable;
        }

    }
}

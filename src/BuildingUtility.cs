/*
 * Static helpers that cost out, place and remove a Building on the LevelMap. Build days and
 * materials are summed over the building's element instances; materials start from the building
 * process requirements, and each element's extra items are merged into them through IsSimilarTo.
 * ManageConstraints walks the constraint grid over the map cell by cell, records per-cell validity
 * and feedback keys, and then sets the renderer's forced altitude. When asked, it also flattens
 * dry cells, adjusts water and refreshes renderers. TurnToRubble fills the occupied footprint with
 * random 2x2 then 1x1 rubble entities before the building is removed.
 */
using FMODUnity;
using Jalmeria.Attribute;
using Jalmeria.Building;
using Jalmeria.Map;
using Jalmeria.Map.Physics;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.Village;
using System.Collections.Generic;
using UnityEngine;

/* This class manages the initialization of buildings after their creation by the player */
namespace Jalmeria
{
    /// <summary>
    /// Holds no state; every method works only on the objects passed to it.
    /// </summary>
    public static class BuildingUtility
    {
        /// <returns> Returns the time in consecutive days to build a Building </returns>
        public static int GetRequiredBuildTime(Building.Building building)
        {
            // Times are summed as floats and rounded once at the end, so fractions add up: three
            // elements of 0.4 days give 1.2, returned as 1, where rounding each element would give
            // 0.
            float days = 0f;
            List<BuildingElementInstance> constructedElements = building.GetElementInstances();
            foreach (BuildingElementInstance element in constructedElements)
            {
                days += element.buildingElement.requiredTime;
            }

            // Mathf.Round sends an exact .5 to the even neighbour, so a total of 2.5 days gives 2.
            return (int)Mathf.Round(days);
        }


        /// <returns> Returns the MaterialRequirements to build the Building. Badly designed due to the exceptions managed (such as a building base which requires only 1 cobblestone).</returns>
        public static List<MaterialRequirement> GetMaterialRequirements(Building.Building building)
        {
            // This list and floatQuantities run in parallel: entry k of one holds the summed
            // quantity for entry k of the other, so they are always appended together.
            List<MaterialRequirement> materialRequirements = new List<MaterialRequirement>();

            List<float> floatQuantities = new List<float>();
            // Without a buildingProcess the result is an empty list and no element is examined.
            if (building.buildingProcess != null)
            {
                // Process requirements come first, so their indices line up with the
                // materialQuantities arrays of elements built by this process; each sum starts at
                // zero whatever quantity the requirement held.
                foreach (MaterialRequirement req in building.buildingProcess.materialRequirements)
                {
                    materialRequirements.Add(req);
                    floatQuantities.Add(0f);
                }

                foreach (BuildingElementInstance elem in building.GetElementInstances(true))
                {
                    // Only elements built by this same process add to the process requirements,
                    // and materialQuantities[i] is read for every requirement index, so such an
                    // element needs at least that many entries.
                    if (elem.buildingElement.constructiveProcess == building.buildingProcess)
                    {
                        // cannot chose off or on (similar to differentiate which item is used)
                        for (int i = 0; i < building.buildingProcess.materialRequirements.Length; i++)
                        {
                            floatQuantities[i] += elem.buildingElement.materialQuantities[i];
                        }
                    }

                    // Extra items count for every element, whether or not it uses the building
                    // process.
                    foreach (MaterialRequirement otherReq in elem.buildingElement.otherRequiredItems)
                    {
                        // A requirement with neither item nor category is only logged; it is still
                        // merged and counted below.
                        if (otherReq.item == null && otherReq.category == null) 
                        {
                            Debug.Log("ERROR in " + elem.buildingElement.name);
                        }
                        // An extra item similar to an existing entry, from the process or from an
                        // earlier element, adds to that entry. For example, two elements each
                        // needing 0.5 of a similar item end up as one line totalling 1.
                        int indexMatReq = FindSimilarMaterialRequirementIndex(materialRequirements, otherReq);
                        if (indexMatReq == -1)
                        {
                            // this other required item is not yet referenced as a material requirement (item or category)
                            materialRequirements.Add(otherReq);
                            floatQuantities.Add(0f);
                            indexMatReq = materialRequirements.Count - 1;
                        }

                        // Quantities are summed as floats and rounded only after every element is
                        // in.
                        floatQuantities[indexMatReq] += otherReq.quantity;
                    }
                }

                // create "real" material requirements from summed quantities
                for (int i = 0; i < materialRequirements.Count; i++)
                {
                    MaterialRequirement matReq = materialRequirements[i];
                    // Mathf.RoundToInt also sends .5 to even: a total of 1.5 gives 2, and 2.5
                    // gives 2.
                    matReq.quantity = Mathf.RoundToInt(floatQuantities[i]);
                    materialRequirements[i] = matReq;
                }
            }


            return materialRequirements;
        }


        /// <returns> Find the similar MaterialRequirement (or -1 if not found) based on MaterialRequirement.IsSimilarTo() method. </returns>
        public static int FindSimilarMaterialRequirementIndex(List<MaterialRequirement> matReqs, MaterialRequirement matReq)
        {
            // Search for material requirement a similar item
            for (int i = 0; i < matReqs.Count; i++)
            {
                // matReq is the receiver of IsSimilarTo and the list entry is its argument; the
                // lowest matching index wins.
                if (matReq.IsSimilarTo(matReqs[i]))
                    return i;
            }
            // A result of -1 makes GetMaterialRequirements append a new entry.
            return -1; // not found;
        }

        /// <summary>
        /// Placing a building must respect constraints. MapEntity is overridden by a new component named "Building" and has constraints affecting the MapCell instances.
        /// </summary>
        /// <param name="levelMap"></param>
        /// <param name="positionOnMap"></param>
        public static bool ManageConstraints(Building.Building building, LevelMap levelMap, Vector2I positionOnMap, bool updateTerrain, out List<string> feedback)
        {
            bool[][] cellsValidity;
            // Same checks and side effects as the full overload; the per-cell validity grid is
            // discarded.
            return ManageConstraints(building, levelMap, positionOnMap, out cellsValidity, updateTerrain, out feedback);
        }

        /// <summary>
        /// Placing a building must respect constraints. MapEntity is overridden by a new component named "Building" and has constraints affecting the MapCell instances.
        /// </summary>
        /// <param name="levelMap"></param>
        /// <param name="positionOnMap"></param>
        /// <param name="cellsValidity">Use to detect which cell constraints are not satisfied</param>
        /// <param name="feedback">Use to detail to the player why the building placement is not possible</param>
        public static bool ManageConstraints(Building.Building building, LevelMap levelMap, Vector2I positionOnMap, out bool[][] cellsValidity, bool updateTerrain, out List<string> feedback)
        {
            // feedback is created on every call, so callers always get a list, empty when nothing
            // failed.
            feedback = new List<string>();

            // A missing building or constraint grid passes at once, with an empty validity array.
            // No forced altitude is set and the terrain is not touched.
            if (building == null || building.constraints == null)
            {
                cellsValidity = new bool[0][]; // no constraint
                return true;
            }

            // The flag only moves from true to false. Every later check can clear it, so all
            // failures are gathered into cellsValidity and feedback instead of the method stopping
            // at the first.
            bool buildingConstraintsSatisfied = true;

            // Dry cells carrying the reference-altitude constraint feed the min, max and summed
            // altitude used for the flatness test and for flattening.
            List<MapCell> dryCellsWhereTerrainHeightIsAdjustable = new List<MapCell>();
            int? minDryCellsAltitude = null;
            int? maxDryCellsAltitude = null;
            int avrgDryCellsAltitude = 0;
            
            // Water cells are kept with their constraint so AdjustWaterDepth can run on them once
            // the checks are done.
            Dictionary<MapCell, Building.Constraint.WaterDepthConstraint> waterDepthConstraintByCell = new Dictionary<MapCell, Building.Constraint.WaterDepthConstraint>();

            // Set by the first water cell that carries a reference-altitude constraint; every
            // later such cell must have exactly the same water surface altitude.
            int? referenceAltitude = null;

            // Fill cells validity 
            cellsValidity = Utility.InitArray<bool>(building.constraints.Length, building.constraints[0].Length, true);

            // Grid index i adds to map x and j adds to map y, so constraints[i][j] sits at
            // positionOnMap + (i, j).
            for (int i = 0; i < building.constraints.Length; i++)
            {
                for (int j = 0; j < building.constraints[i].Length; j++)
                {
                    GameObject cellConstraint = building.constraints[i][j];
                    Building.Constraint.ReferenceAltitudeConstraint referenceAltitudeConstraint = cellConstraint.GetComponent<Building.Constraint.ReferenceAltitudeConstraint>();
                    Building.Constraint.WaterDepthConstraint waterDepthConstraint = cellConstraint.GetComponent<Building.Constraint.WaterDepthConstraint>();
                    Building.Constraint.NoWaterConstraint noWaterConstraint = cellConstraint.GetComponent<Building.Constraint.NoWaterConstraint>();
                    Building.Constraint.OreVeinConstraint oreVeinConstraint = cellConstraint.GetComponent<Building.Constraint.OreVeinConstraint>();
                    Vector2I coordsInMap = new Vector2I(positionOnMap.x + i, positionOnMap.y + j);
                    MapCell cell = levelMap.GetCell(coordsInMap);
                    WaterRenderer waterRenderer = levelMap.GetEntityComponentAtPos<WaterRenderer>(coordsInMap, null);
                    // A cell with no WaterRenderer has water height 0. waterAlt is the water
                    // surface altitude, for example water height 2 on terrain altitude 3 gives 5.
                    int waterHeight = waterRenderer == null ? 0 : waterRenderer.height;
                    int waterAlt = waterHeight + cell.Altitude;

                    if (waterDepthConstraint != null)
                    {
                        // requireRiver fails only when the surface is at 0, and requireSea fails
                        // when it is anywhere else. These branches are exclusive, so only the
                        // first failure for a cell adds its key; IsValid is handed feedback as
                        // well.
                        if (waterDepthConstraint.requireRiver && waterAlt == 0)
                        {
                            cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                            feedback.Add("RiverRequired");
                        }
                        else if (waterDepthConstraint.requireSea && waterAlt != 0)
                        {
                            cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                            feedback.Add("SeaRequired");
                        }
                        else if (!waterDepthConstraint.IsValid(waterHeight, feedback))
                        {
                            cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                        }


                        // The surface altitude is compared even when the cell already failed
                        // above.
                        if (referenceAltitudeConstraint != null)
                        {
                            if (referenceAltitude == null)
                                referenceAltitude = waterAlt;
                            else if (referenceAltitude != waterAlt)
                                cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                        }

                        // Recorded even for invalid cells, so AdjustWaterDepth runs on them
                        // whenever updateTerrain is set.
                        waterDepthConstraintByCell.Add(cell, waterDepthConstraint);
                    }
                    else if (noWaterConstraint != null)
                    {
                        // Any water at all fails a dry cell. Such a cell is then left out of the
                        // altitude statistics and is never flattened.
                        if (waterHeight > 0)
                        {
                            cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                            feedback.Add("NoWaterRequired");
                        }


                        else if (referenceAltitudeConstraint != null)
                        {
                            // The sum is kept here and divided once all cells are in, so only
                            // the final integer division truncates: altitudes 3 then 4 give 3.
                            avrgDryCellsAltitude += cell.Altitude;
                            // Min and max start from the first dry cell's altitude; they give the
                            // slope tested after the loop.
                            minDryCellsAltitude = minDryCellsAltitude == null ? cell.Altitude : Mathf.Min((int)minDryCellsAltitude, cell.Altitude);
                            maxDryCellsAltitude = maxDryCellsAltitude == null ? cell.Altitude : Mathf.Max((int)maxDryCellsAltitude, cell.Altitude);
                            dryCellsWhereTerrainHeightIsAdjustable.Add(cell);
                        }
                    }

                    // Check ore placement
                    if (oreVeinConstraint != null && levelMap.GetEntityComponentAtPos<OreVein>(coordsInMap) == null)
                    {
                        // The ore check is separate from the water branches, so one cell can add
                        // several feedback keys.
                        cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                        feedback.Add("OreVeinRequired");
                    }

                }
            }

            // Check if all dry cells with the reference altitude constraint are on the same altitude
            if (maxDryCellsAltitude != null)
            {
                // Count is at least 1 here, since max is set only when a cell is added. Altitudes
                // 2, 3 and 5 give an average of 10 / 3 = 3 and a slope of 3.
                avrgDryCellsAltitude /= dryCellsWhereTerrainHeightIsAdjustable.Count;
                int? slopeAlt = maxDryCellsAltitude - minDryCellsAltitude;
                // A slope equal to maxAltitudeDiffToBuild still passes: with a limit of 2,
                // altitudes 2 and 4 pass while 2 and 5 fail.
                if (slopeAlt != null && (int)slopeAlt > GameConstants.Instance.maxAltitudeDiffToBuild)
                {
                    // Every cell with both NoWater and ReferenceAltitude constraints is marked
                    // invalid below, by components alone, including cells that were left out of
                    // the average because they held water.
                    buildingConstraintsSatisfied = false;
                    feedback.Add("FlatTerrainRequired");

                    // Invalidate all cells containing both the no water and the reference alt constraints
                    for (int i = 0; i < building.constraints.Length; i++)
                    {
                        for (int j = 0; j < building.constraints[i].Length; j++)
                        {
                            GameObject cellConstraint = building.constraints[i][j];
                            Building.Constraint.ReferenceAltitudeConstraint refCst = cellConstraint.GetComponent<Building.Constraint.ReferenceAltitudeConstraint>();
                            Building.Constraint.NoWaterConstraint noWaterCst = cellConstraint.GetComponent<Building.Constraint.NoWaterConstraint>();
                            if (noWaterCst != null && refCst != null)
                                cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                        }
                    }

                }
                
            }

            // Set forced altitude (used when the player remove/place a building on a cell)
            BuildingRenderer buildingRenderer = building.GetComponent<BuildingRenderer>();
            // The forced altitude is set on every call that gets past the null check, whether or
            // not the placement is valid.
            if (buildingRenderer != null)
            {
                buildingRenderer.useForcedAltitude = true;
                // With firstFloor 0 the altitude comes from the reference water surface (0 if
                // there is none), shifted by a fixed amount. Otherwise it comes from the truncated
                // dry-cell average, which stays 0 when there are no dry reference cells.
                if (building.firstFloor == 0)
                    buildingRenderer.forcedAltitude = (referenceAltitude == null ? 0 : (int)referenceAltitude) - 66;
                else
                    buildingRenderer.forcedAltitude = avrgDryCellsAltitude;
            }

            // Check neighbor walkable constraint
            for (int i = 0; i < building.constraints.Length; i++)
            {
                // This pass runs after the flatness test, and checks each cell's own map position
                // rather than the grid index.
                for (int j = 0; j < building.constraints[i].Length; j++)
                {
                    GameObject cellConstraint = building.constraints[i][j];
                    Building.Constraint.WalkableNeighbourConstraint walkCtrt = cellConstraint.GetComponent<Building.Constraint.WalkableNeighbourConstraint>();

                    // if this terrain has the walkable constraint
                    MapCell cell = levelMap.GetCell(positionOnMap.x + i, positionOnMap.y + j);
                    if (walkCtrt != null)
                    {
                        // A failing cell adds one key, so several failing cells give duplicates
                        // that CleanFeedback can collapse.
                        if (!walkCtrt.HasWalkableNeighbour(levelMap, cell.Position))
                        {
                            cellsValidity[i][j] = buildingConstraintsSatisfied = false;
                            feedback.Add("WalkableNeighbourRequired");
                        }
                    }
                }
            }

            // Map changes happen only in this branch. It runs regardless of
            // buildingConstraintsSatisfied.
            if (updateTerrain)
            {
                // Modify terrain height
                if (minDryCellsAltitude != null)
                {
                    // Every dry reference cell is set to the same truncated average. With
                    // altitudes 2, 3 and 5 all three become 3.
                    foreach (MapCell cell in dryCellsWhereTerrainHeightIsAdjustable)
                    {
                        cell.Altitude = avrgDryCellsAltitude;
                        MapUtility.UpdateColliderOffset(cell);   // update the environment of the building
                    }
                }

                // Update water depth
                foreach(KeyValuePair<MapCell, Building.Constraint.WaterDepthConstraint> entry in waterDepthConstraintByCell)
                {
                    // Water depths are adjusted only after the terrain altitudes above have been
                    // changed.
                    entry.Value.AdjustWaterDepth(entry.Key.Position, levelMap);
                }

                // Update neighbor cells of the building
                // First update the building cells
                
                for (int i = 0; i < building.physicsModel.Width; i++)
                {
                    // These refreshes use building.positionOnMap and physicsModel size, not the
                    // positionOnMap argument or the constraint grid, so they cover the checked
                    // cells only when the two positions are equal.
                    for (int j = 0; j < building.physicsModel.Height; j++)
                    {
                        MapUtility.UpdateRenderers(
                            new Vector2I(
                                building.positionOnMap.x + i,
                                building.positionOnMap.y + j),
                                levelMap
                            );
                    }
                }

                // update neighbors of the building
                if (building.positionOnMap.y > 0)
                {
                    // if it has neighbors on its left
                    for (int iNeighbour = 0; iNeighbour < building.physicsModel.Width; iNeighbour++)
                    {
                        // The y > 0 guard keeps y - 1 on the map; only this side and the x - 1
                        // side below are refreshed, not the cells past the far edges.
                        MapUtility.UpdateRenderers(
                                new Vector2I(building.positionOnMap.x + iNeighbour, building.positionOnMap.y - 1), // x : same as the width of the building ; y : on the left
                                levelMap
                            );
                    }

                }
                // The x > 0 guard keeps x - 1 on the map.
                if (building.positionOnMap.x > 0)
                {
                    // if it has neighbors on top
                    for (int jNeighbour = 0; jNeighbour < building.physicsModel.Height; jNeighbour++)
                    {
                        MapUtility.UpdateRenderers(
                                new Vector2I(building.positionOnMap.x - 1, building.positionOnMap.y + jNeighbour), // x : on top ; y : same as the height of the building
                                levelMap
                            );
                    }

                }
            }

            // False if any single check failed; cellsValidity shows which grid cells failed.
            return buildingConstraintsSatisfied;
        }

        /// <summary>
        /// If the building is ruined, we need to convert it to a rubble.
        /// </summary>
        public static void TurnToRubble(Building.Building building, LevelMap levelMap)
        {
            // The grid marks the footprint cells the building occupies. Placement clears cells as
            // they are used, so no cell gets two rubbles.
            bool[][] grid = InitRubbleGrid(building, levelMap);

            // Fill grid with rubbles (2x2 and 1x1)
            if (building.buildingProcess.rubbles2x2.Length > 0)
            {
                // 2x2 pieces are placed first so they can take space before the 1x1 pass fills
                // what is left.
                PlaceRubble2x2(building, levelMap, grid);
            }

            if (building.buildingProcess.rubbles1x1.Length > 0)
            {
                // Every cell still marked after the 2x2 pass gets one 1x1 piece.
                PlaceRubble1x1(building, levelMap, grid);
            }

            // Destroy the building
            RemoveBuildingFromMap(building, levelMap);

            // The rubble is added before the building is removed, and the sound plays last.
            RuntimeManager.PlayOneShot(building.buildingProcess.buildingDestroyedSound);
        }

        private static void PlaceRubble1x1(Building.Building building, LevelMap levelMap, bool[][] grid)
        {
            // 1x1 rubbles
            for (int i = 0; i < grid.Length; i++)
            {
                // Uses grid[0].Length for every column, since all columns were created with the
                // same height.
                for (int j = 0; j < grid[0].Length; j++)
                {
                    if (grid[i][j])
                    {
                        // Init map entity
                        MapEntity rubble = building.buildingProcess.rubbles1x1[Random.Range(0, building.buildingProcess.rubbles1x1.Length)];
                        MapEntity rubbleInstance = UnityEngine.Object.Instantiate(rubble);
                        rubbleInstance.name = rubble.name;
                        // Grid coordinates are relative to the building, so the building position
                        // is added to place the piece on the map.
                        rubbleInstance.positionOnMap = new Vector2I(i, j) + building.positionOnMap;

                        levelMap.AddEntity(rubbleInstance, true, true);

                        grid[i][j] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Candidates stop one short of the last row and column so that x + 1 and y + 1 stay inside
        /// the grid. They are tried in random order and rechecked when drawn, because an earlier
        /// piece may have cleared some of their cells.
        /// </summary>
        private static void PlaceRubble2x2(Building.Building building, LevelMap levelMap, bool[][] grid)
        {
            // 2x2 rubbles
            List<Vector2I> remainingCellCoords = new List<Vector2I>();
            for (int i = 0; i < grid.Length - 1; i++)
            {
                for (int j = 0; j < grid[0].Length - 1; j++)
                {
                    if (grid[i][j])
                        remainingCellCoords.Add(new Vector2I(i, j));
                }
            }

            while (remainingCellCoords.Count > 0)
            {
                int indexCellCoords = Random.Range(0, remainingCellCoords.Count);
                Vector2I cellCoords = remainingCellCoords[indexCellCoords];
                remainingCellCoords.RemoveAt(indexCellCoords);

                // Worked example: in a fully occupied 2 by 3 grid the candidates are (0,0) and
                // (0,1). Whichever is drawn first takes a 2x2 and the other then fails, leaving
                // two cells for 1x1 pieces.
                if (grid[cellCoords.x][cellCoords.y] && grid[cellCoords.x + 1][cellCoords.y] && grid[cellCoords.x + 1][cellCoords.y + 1] && grid[cellCoords.x][cellCoords.y + 1])
                {
                    // Place a 2x2 rubble here
                    MapEntity rubble = building.buildingProcess.rubbles2x2[Random.Range(0, building.buildingProcess.rubbles2x2.Length)];
                    MapEntity rubbleInstance = UnityEngine.Object.Instantiate(rubble);
                    rubbleInstance.name = rubble.name;
                    rubbleInstance.positionOnMap = cellCoords + building.positionOnMap;

                    levelMap.AddEntity(rubbleInstance, true, true);

                    grid[cellCoords.x][cellCoords.y] = grid[cellCoords.x + 1][cellCoords.y] = grid[cellCoords.x + 1][cellCoords.y + 1] = grid[cellCoords.x][cellCoords.y + 1] = false;
                }
            }
        }

        private static bool[][] InitRubbleGrid(Building.Building building, LevelMap levelMap)
        {
            // Width runs along x and Height along y, matching the positionOnMap + (i, j) layout
            // used elsewhere.
            bool[][] grid = new bool[building.physicsModel.Width][];
            for (int i = 0; i < grid.Length; i++)
            {
                grid[i] = new bool[building.physicsModel.Height];
                for (int j = 0; j < grid[i].Length; j++)
                {
                    Vector2I cellCoordsInMap = new Vector2I(building.positionOnMap.x + i, building.positionOnMap.y + j);
                    // A cell is marked if the building occupies either its centre or its water
                    // centre.
                    grid[i][j] = MapUtility.PhysicallyOccupiesCenter(building, cellCoordsInMap) || MapUtility.PhysicallyOccupiesWaterCenter(building, cellCoordsInMap);
                }
            }
            return grid;
        }

        /// <summary>
        /// The Village is told before the entity leaves the map. Without a Village instance the
        /// building is only removed.
        /// </summary>
        public static void RemoveBuildingFromMap(Building.Building building, LevelMap levelMap)
        {
            // First update insight for the village
            if(Village.Village.Instance != null)
                Village.Village.Instance.BuildingDestroyed(building);
            
            // then remove
            levelMap.RemoveEntity(building);
        }


        /// <summary>
        /// Scans i first, then j, and returns the first grid cell carrying component T, relative to
        /// the building origin; (-1, -1) means no cell has it.
        /// </summary>
        public static Vector2I FindConstraintCoords<T>(Building.Building building)
        {
            for (int i = 0; i < building.constraints.Length; i++)
            {
                for (int j = 0; j < building.constraints[i].Length; j++)
                {
                    if (building.constraints[i][j].GetComponent<T>() != null)
                        return new Vector2I(i, j);
                }
            }
            return new Vector2I(-1, -1);
        }

        /// <summary>
        /// Orientation partly managed in physics model, constraints. The layout representation model is managed by the desk component in its editor script
        /// </summary>
        /// <param name="building"></param>
        /// <param name="orientation"></param>
        public static void ApplyBuildingOrientation(Building.Building building, int orientation)
        {
            // One RotateBuilding call per step, so orientation 3 rotates three times; 0 or less
            // rotates nothing but still sets the field.
            for (int i = 0; i < orientation; i++)
            {
                MapUtility.RotateBuilding(building);
            }
            building.orientation = orientation;
        }

        /// <summary>
        /// Keeps only the first copy of each key, and drops ShallowerWaterRequired and
        /// DeeperWaterRequired whenever WaterRequired is present. For example, SeaRequired,
        /// SeaRequired, WaterRequired, DeeperWaterRequired becomes SeaRequired, WaterRequired.
        /// </summary>
        public static void CleanFeedback(List<string> feedback)
        {
            for (int i = 0; i < feedback.Count; i++)
            {
                // An earlier first index means entry i repeats a key already kept.
                int firstIndex = feedback.IndexOf(feedback[i]);
                if (firstIndex < i)
                {
                    feedback.RemoveAt(i);
                    // Stepping back after a removal makes the next pass read the entry that
                    // shifted into this index.
                    i--;
                }

                // hide some messages
                if (feedback[i] == "ShallowerWaterRequired" || feedback[i] == "DeeperWaterRequired")
                {
                    if (feedback.Contains("WaterRequired"))
                    {
                        feedback.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
}

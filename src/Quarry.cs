using Jalmeria.Attribute;
using Jalmeria.Item;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria
{
    namespace Building
    {

        /// <summary>
        /// Digs its diggable cells in a precomputed path order, yielding whatever the top soil
        /// layer or the bare terrain of each cell produces.
        /// </summary>
        public class Quarry : FarmingBuilding
        {
            private ItemOnMap[] productItems = null;   // Items produced by the quarry

            /// <summary>
            /// Coords are relative to the building position and already include the +1 offset into
            /// the constraints array.
            /// </summary>
            [FieldToSave]
            public Vector2I[] cellsToDigCoords = null;
            [FieldToSave]
            public int nextCellToDigIndex = 0;
            [FieldToSave]
            public int digIteration = 0;

            /// <summary>
            /// Processed marks cells already put on the dig path so the walk never revisits them.
            /// </summary>
            private enum ZoneType { Building, Processed, Empty };   // Structure of the constraints grid


            /********************************* Public methods *****************************************/


            /// <summary>
            /// digs cellsToDigCoords passed in argument.
            /// </summary>
            /// <param name="sourcePosition"> corresponds to cell coords of the dug cell </param>
            /// <returns> Returns the quantity of items that are produced whe digging </returns>
            public override int[] GetIterationQuantities(out Vector2I sourcePosition)
            {
                Building building = GetComponent<Building>();
                LevelMap levelMap = Village.Village.Instance.levelMap;

                // Throws if Init has not built cellsToDigCoords or if the index has run past its
                // end.
                sourcePosition = building.positionOnMap + cellsToDigCoords[nextCellToDigIndex];
                MapUtility.RemoveEntitiesExceptTerrainAndSoilLayerAtPos(levelMap, sourcePosition, new MapEntity[] { building });
                SoilLayer topSoilLayer = MapUtility.GetTopSoilLayer(levelMap, sourcePosition);
                MapEntity hardSurfaceEntity;
                // The top soil layer is dug first; bare terrain is lowered only once no soil layer
                // is left.
                if (topSoilLayer != null)
                    hardSurfaceEntity = topSoilLayer.GetComponent<MapEntity>();
                else
                    hardSurfaceEntity = levelMap.GetEntityComponentAtPos<Terrain>(sourcePosition).GetComponent<MapEntity>();
                Harvestable harvestable = hardSurfaceEntity.GetComponent<Harvestable>();
                int[] quantities = new int[GetProductItems().Length];

                // update quantities
                for (int iProduct = 0; iProduct < quantities.Length; iProduct++)
                {
                    foreach (HarvestProduct product in harvestable.products)
                    {
                        // Quantities are indexed like GetProductItems, so products not found in
                        // that list are dropped.
                        quantities[iProduct] += product.itemEntity.item == GetProductItems()[iProduct] ? product.quantity : 0;
                    }
                }

                // remove soil (or terrain) from level map
                if (topSoilLayer != null)
                {
                    // The soil entity is faded out before the layer change is propagated to the
                    // position.
                    MapUtility.RemoveMapEntityWithFadeOut(hardSurfaceEntity, levelMap, true, MapEntityRenderer.DEFAULT_FADE_DURATION);
                    SoilLayer.OnLayerRemoved(sourcePosition, levelMap, true);
                }
                else // terrain
                {
                    MapCell cell = levelMap.GetCell(sourcePosition);
                    // Terrain is never removed, only lowered by one surface layer height.
                    MapUtility.TweenAltitude(cell, cell.Altitude - GameConstants.Instance.surfaceLayerHeight, 0.5f);
                }

                // update next cell to dig if any
                if (nextCellToDigIndex == cellsToDigCoords.Length - 1)
                {
                    ++digIteration;
                    nextCellToDigIndex = digIteration;
                }
                else
                {
                    ++nextCellToDigIndex;
                }

                return quantities;
            }


            /// <returns> Returns all the itemOnMap that can be produced by the quarry in cellsToDigCoords.
            /// Includes the 'raw' items that correspond to the hard surfaces (terrain and soil layers)</returns>
            public override ItemOnMap[] GetProducts()
            {
                if (productItems == null)
                    InitProductItems(Village.Village.Instance.levelMap);

                return productItems;
            }


            public override bool IsActive()
            {
                // With 6 cells the quarry stays active for digIteration 0 to 2, so it stops after
                // three passes.
                return digIteration < cellsToDigCoords.Length / 2;
            }

            /********************************* Private methods *****************************************/
            /// <summary>
            /// Collects the items produced by the terrain and soil layers of the cells to dig.
            /// </summary>
            private void InitProductItems(LevelMap levelMap)
            {
                Building building = GetComponent<Building>();
                List<ItemOnMap> products = new List<ItemOnMap>();

                // collect the products of the cells to dig
                for (int i= 0;i<cellsToDigCoords.Length;i++)
                {
                    // Products come from the entities present at Init time; layers exposed later
                    // by digging add no new items.
                    Vector2I posOnMap = building.positionOnMap + cellsToDigCoords[i];
                    List<MapEntity> entities = levelMap.EntitiesByPos[posOnMap.x][posOnMap.y];
                    foreach (MapEntity entity in entities)
                    {
                        if (entity.GetComponent<Terrain>() != null || entity.GetComponent<SoilLayer>() != null)
                        {
                            Harvestable harvestable = entity.GetComponent<Harvestable>();
                            foreach (HarvestProduct product in harvestable.products)
                            {
                                // Each item appears once, in the order first met along the path.
                                if (!products.Contains(product.itemEntity))
                                    products.Add(product.itemEntity);
                            }
                        }
                    }
                }
                productItems = products.ToArray();
            }

            /// <returns> Returns the width of the grid of constraints </returns>
            private int GetGridWidth(Building building)
            {
                // The constraints grid has a one-cell border on every side, so a width of 7 gives
                // an inner grid of 5.
                return building.constraints.Length - 2;
            }

            /// <returns> Returns the height of the grid of constraints </returns>
            private int GetGridHeight(Building building)
            {
                return building.constraints[0].Length - 2;
            }


            /// <summary>
            /// Builds the cellsToDigCoords list, which is the path starting from the first cell to dig.
            /// </summary>
            public void Init()
            {
                Init(Village.Village.Instance.levelMap);
            }

            public void Init(LevelMap levelMap)
            {
                Building building = GetComponent<Building>();
                // Cells start Empty; any cell without a DiggableConstraint becomes Building and
                // blocks the walk.
                ZoneType[][] grid = Utility.InitArray<ZoneType>(GetGridWidth(building), GetGridHeight(building), ZoneType.Empty);

                // Initialize the grid with building and diggable zones
                Vector2I? initialPotentialCell = null;
                for (int i = 0; i < grid.Length; i++)
                {
                    for (int j = 0; j < grid[0].Length; j++)
                    {
                        Constraint.DiggableConstraint diggable = building.constraints[i + 1][j + 1].GetComponent<Constraint.DiggableConstraint>();
                        if (diggable != null)
                        {
                            // If several cells are flagged, the last one scanned is used; if none
                            // is, the path stays empty.
                            if (diggable.firstCellToDig)
                                initialPotentialCell = new Vector2I(i, j);
                        }
                        else
                        {
                            grid[i][j] = ZoneType.Building;
                        }
                    }
                }

                // Explore grid to find cells to dig, and cells ordering
                List<Vector2I> digList = new List<Vector2I>() { };
                Vector2I? currentCellCoords = initialPotentialCell;
                // Virtual previous step pointing along +x, used only to break a tie on the very
                // first cell.
                Vector2I lastOffset = new Vector2I(1, 0);

                while (currentCellCoords != null)
                {
                    digList.Add((Vector2I)currentCellCoords);
                    grid[((Vector2I)currentCellCoords).x][((Vector2I)currentCellCoords).y] = ZoneType.Processed;
                    // The walk is a single greedy chain that never backtracks, so diggable cells
                    // cut off from it are never dug.
                    List<Vector2I> nextCellCoords = GetAdjacentEmptyCellCoords(grid, (Vector2I)currentCellCoords);

                    if (nextCellCoords.Count == 0)
                        currentCellCoords = null;
                    else if (nextCellCoords.Count == 1)
                        currentCellCoords = nextCellCoords[0];
                    else
                    {
                        // If 2 or 3 cells, give the priority to the cell that has a building zone in front of it
                        Vector2I? cellInFrontofBuilding = GetAdjacentCellCoordsInFrontOfBuilding(nextCellCoords, (Vector2I)currentCellCoords, grid);
                        if (cellInFrontofBuilding != null)
                        {
                            currentCellCoords = cellInFrontofBuilding;
                        }
                        else
                        {
                            // Give priority to the cell opposite to the previous cell
                            Vector2I prevCellCoords;
                            if (digList.Count > 1)
                                prevCellCoords = digList[digList.Count - 2];
                            else
                                prevCellCoords = new Vector2I(((Vector2I)currentCellCoords).x - lastOffset.x, ((Vector2I)currentCellCoords).y - lastOffset.y); // virtual offset
                            // The opposite cell is taken only if it is one of the empty neighbours;
                            // else the first of them, in the order right, left, bottom, top.
                            Vector2I oppositeCellCoords = GetOppositeCellCoords((Vector2I)currentCellCoords, prevCellCoords);
                            currentCellCoords = nextCellCoords.Contains(oppositeCellCoords) ? oppositeCellCoords : nextCellCoords[0];
                        }
                    }
                }


                // Init the cell coords list, by converting the coords with an offset (+1,+1)
                cellsToDigCoords = new Vector2I[digList.Count];
                for (int i = 0; i < digList.Count; i++)
                {
                    // Shift from inner grid coords back to constraints array coords.
                    cellsToDigCoords[i] = new Vector2I(digList[i].x + 1, digList[i].y + 1);
                }
                // Resetting here restarts digging from the first path cell whenever Init is
                // called.
                nextCellToDigIndex = 0;
                digIteration = 0;

                InitProductItems(levelMap);
            }

            /// <returns> Returns the first cell coords in the adjacentCellCoordsList whose opposite cell is a building zone </returns>
            private Vector2I? GetAdjacentCellCoordsInFrontOfBuilding(List<Vector2I> adjacentCellCoordsList, Vector2I currentCellCoords, ZoneType[][] grid)
            {
                for (int i = 0; i < adjacentCellCoordsList.Count; i++)
                {
                    Vector2I oppositeCellCoords = GetOppositeCellCoords(currentCellCoords, adjacentCellCoordsList[i]);
                    if (oppositeCellCoords.x >= 0 && oppositeCellCoords.x < grid.Length && oppositeCellCoords.y >= 0 && oppositeCellCoords.y < grid[0].Length)
                    {
                        if (grid[oppositeCellCoords.x][oppositeCellCoords.y] == ZoneType.Building)
                            return adjacentCellCoordsList[i];
                    }
                }

                return null;
            }

            /// <returns> Returns the cell coords opposite to the other cell relative to the pivot cell </returns>
            private Vector2I GetOppositeCellCoords(Vector2I pivotCellCoords, Vector2I otherCellCoords)
            {
                // Point reflection of otherCellCoords through the pivot: pivot (2,3) and other
                // (3,3) give (1,3).
                return new Vector2I(2 * pivotCellCoords.x - otherCellCoords.x, 2 * pivotCellCoords.y - otherCellCoords.y);
            }

            /// <returns> Returns the non-processed adjacent cell coords of cellCoords </returns>
            private List<Vector2I> GetAdjacentEmptyCellCoords(ZoneType[][] grid, Vector2I cellCoords)
            {
                // Neighbours are checked in the order right, left, bottom, top, which decides
                // which cell wins when all tie-breaks fail.
                List<Vector2I> adjacentCellCoords = new List<Vector2I>();

                // right neighbor
                if (cellCoords.x + 1 < grid.Length)
                    AddIfEmpty(adjacentCellCoords, new Vector2I(cellCoords.x + 1, cellCoords.y), grid);

                // left neighbor
                if (cellCoords.x - 1 >= 0)
                    AddIfEmpty(adjacentCellCoords, new Vector2I(cellCoords.x - 1, cellCoords.y), grid);

                // bot neighbor
                if (cellCoords.y + 1 < grid[0].Length)
                    AddIfEmpty(adjacentCellCoords, new Vector2I(cellCoords.x, cellCoords.y + 1), grid);

                // top neighbor
                if (cellCoords.y - 1 >= 0)
                    AddIfEmpty(adjacentCellCoords, new Vector2I(cellCoords.x, cellCoords.y - 1), grid);

                return adjacentCellCoords;
            }

            /// <returns> Returns True if the cell is empty in the grid </returns>
            private bool AddIfEmpty(List<Vector2I> list, Vector2I cellCoords, ZoneType[][] grid)
            {
                if (grid[cellCoords.x][cellCoords.y] == ZoneType.Empty)
                {
                    list.Add(cellCoords);
                    return true;
                }

                return false;
            }
        }
    }
}

/*
 * Static helpers for a cell-based isometric map held by LevelMap. They convert between cell
 * coordinates, screen positions and mouse positions, test footprint collisions through
 * Physics.Collides, and add, remove or rotate map entities. Cell contents are read through
 * levelMap.EntitiesByPos[i][j], and each entity's physics model is indexed relative to its
 * positionOnMap, so most helpers subtract positionOnMap before asking the model. Water helpers add
 * a WaterRenderer height to the cell altitude to get a surface altitude, then use it to classify
 * sea and river cells and to create, resize or remove waterfall entities. Fade helpers route
 * additions and removals through MapEntityRenderer when one is present.
 */
using DG.Tweening;
using Jalmeria.Map.Physics;
using Jalmeria.Map.Renderer;
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalmeria.Building;
using Jalmeria.Save;

namespace Jalmeria.Map
{
    public static class MapUtility
    {
        #region Fields

        // Constants ///////////////////////////////////////////////////////////////////////////////
        public static readonly Vector2I WEST = new Vector2I(-1, 1);
        /// <summary>
        /// WEST and EAST change i−j by −2 and +2 while keeping i+j, so under
        /// CellPositionToTransformPosition they move exactly one CELL_WIDTH left or right on screen
        /// with no vertical shift.
        /// </summary>
        public static readonly Vector2I EAST = new Vector2I(1, -1);

        /// <summary>
        /// Order is +i, +j, −i, −j; GetNeighbourPositions and GetNeighbours return cells in this
        /// order, skipping positions off the map.
        /// </summary>
        public static readonly Vector2I[] STRAIGHT_NEIGHBOUR_VECTORS;
        /// <summary>
        /// Goes round from +i through each diagonal in turn, so straight and diagonal offsets
        /// alternate.
        /// </summary>
        public static readonly Vector2I[] STRAIGHT_AND_DIAGONAL_NEIGHBOUR_VECTORS;
        /// <summary>
        /// Three rows of lengths 2, 3 and 5, filled in the static constructor; unlike the neighbour
        /// arrays this field is not readonly.
        /// </summary>
        public static int[][] WIND_BLOCK;

        /// <summary>
        /// Runs once before the first use of MapUtility, so the arrays are filled before any static
        /// method can read them.
        /// </summary>
        static MapUtility()
        {
            STRAIGHT_NEIGHBOUR_VECTORS = new Vector2I[] {
                new Vector2I(+1, +0), new Vector2I(+0, +1), new Vector2I(-1, +0), new Vector2I(+0, -1)
             };

            STRAIGHT_AND_DIAGONAL_NEIGHBOUR_VECTORS = new Vector2I[] {
                new Vector2I(+1, +0), new Vector2I(+1, +1), new Vector2I(+0, +1), new Vector2I(-1, +1),
                new Vector2I(-1, +0), new Vector2I(-1, -1), new Vector2I(+0, -1), new Vector2I(+1, -1)
             };

            WIND_BLOCK = new int[3][];

            WIND_BLOCK[0] = new int[] {
                    1, 1 };
            WIND_BLOCK[1] = new int[] {
                    2, 2, 1 };
            WIND_BLOCK[2] = new int[] {
                    3, 3, 3, 2, 1 };
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns 0 both for a dry cell and for water of height 0, so callers that test "&gt; 0"
        /// treat the two the same.
        /// </summary>
        public static int GetWaterHeight(Vector2I position, LevelMap levelMap)
        {
            var waterRenderer = levelMap.GetEntityComponentAtPos<WaterRenderer>(position, null);
            if (waterRenderer != null)
                return waterRenderer.height;
            return (0);
        }

        /// <summary>
        /// Surface altitude is ground plus water height, e.g. altitude 2 with water height 3 gives
        /// 5; a dry cell returns its own altitude.
        /// </summary>
        public static int GetWaterAltitude(Vector2I position, LevelMap levelMap)
        {
            return (levelMap.GetCell(position).Altitude + MapUtility.GetWaterHeight(position, levelMap));
        }

        /// <summary>
        /// Moving entities keep their elements in a flat list from LevelMap rather than in the
        /// cells, so the cell lookup only serves static entities.
        /// </summary>
        public static CellElement GetElementFromEntity(Vector2I position, MapEntity mapEntity, LevelMap levelMap)
        {
            var mapEntityRenderer = mapEntity.GetComponent<MapEntityRenderer>();
            bool movable = mapEntityRenderer != null && mapEntityRenderer.moving;
            if (movable)
            {
                // Column-major index from the offset inside the footprint: an entity at (10,5)
                // with Height 3 and position (11,7) gives 1*3 + 2 = 5.
                return (levelMap.GetMovingElementsFromEntity(mapEntity)
                    [(position.x - mapEntity.positionOnMap.x) * mapEntity.physicsModel.Height +
                        (position.y - mapEntity.positionOnMap.y)]);
            }
            else
            {
                return (levelMap.GetCell(position).GetElementFromEntity(mapEntity));
            }
        }

        /// <summary>
        /// Inverse of the three-argument CellPositionToTransformPosition: i+j comes from the
        /// vertical offset against referenceAltitude and i−j from the horizontal one. Example: the
        /// transform of cell (2,1) at altitude 0 is (W/2, −3H/2), which gives x = 0.5 + 1.5 = 2 and
        /// y = 2 − 1 = 1.
        /// </summary>
        public static Vector2I MousePositionToCellCoords(Vector2 mousePosition, int referenceAltitude)
        {
            float x = mousePosition.x / MapCell.CELL_WIDTH + (-mousePosition.y + referenceAltitude) / MapCell.CELL_HEIGHT;
            float y = x - 2.0f * mousePosition.x / MapCell.CELL_WIDTH;

            // The int cast truncates toward zero, so values between −1 and 1 both become 0 and
            // points just off the negative edges map to row or column 0.
            return (new Vector2I((int)x, (int)y));
        }

        /// <summary>
        /// Same as the full overload with ignoreItems false, discarding the per-cell flags and the
        /// list of overridable entities.
        /// </summary>
        public static List<MapEntity> GetCollidingEntities(LevelMap map, MapEntity entity, int entityI, int entityJ, bool overrideIfPossible = false, MapEntity entityToIgnore = null)
        {
            bool[][] collisionsByCell;
            List<MapEntity> entitiesToOverride;
            return GetCollidingEntities(map, entity, entityI, entityJ, out collisionsByCell, out entitiesToOverride, overrideIfPossible, entityToIgnore);
        }

        /// <summary>
        /// Walks every cell of entity's footprint placed with its origin at (entityI, entityJ) and
        /// checks each entity listed there. Returned entities and collisionsByCell cover only
        /// blocking collisions. Overridable ones go to entitiesToOverride when overrideIfPossible
        /// is set. Both lists hold each entity once even if it collides in several cells.
        /// </summary>
        public static List<MapEntity> GetCollidingEntities(LevelMap map, MapEntity entity, int entityI, int entityJ, out bool[][] collisionsByCell, out List<MapEntity> entitiesToOverride, bool overrideIfPossible = false, MapEntity entityToIgnore = null, bool ignoreItems = false)
        {
            var entities = new List<MapEntity>();
            entitiesToOverride = new List<MapEntity>();

            // One flag per footprint cell, set true only for a blocking collision in that cell.
            collisionsByCell = Utility.InitArray<bool>(
                entity.physicsModel.Width, entity.physicsModel.Height, false);

            for (int i = 0; i < entity.physicsModel.Width; ++i)
            {
                for (int j = 0; j < entity.physicsModel.Height; ++j)
                {
                    // The caller must keep the footprint inside the map (see IsIncludedOnMap),
                    // because the EntitiesByPos lookup below sits outside the try.
                    var surroundingsPosition = new Vector2I(entityI + i, entityJ + j);

                    var mapEntities = map.EntitiesByPos[surroundingsPosition.x][surroundingsPosition.y];

                    // Built up entity by entity for this cell and logged only if the collision
                    // test throws.
                    var text = "EntitiesByPos(" + surroundingsPosition + ")\n";
                    foreach (var pEntity in mapEntities)
                    {
                        text += "" + pEntity.name + " - " + pEntity.positionOnMap + "\n";
                        try
                        {


                            // Ghost entities and entityToIgnore never count as colliding.
                            if (pEntity.ghost || pEntity == entityToIgnore)
                            { continue; }

                            if (ignoreItems && pEntity.GetComponent<ItemOnMap>() != null)
                            {
                                continue;
                            }

                            // pEntity's spaces are read at this cell relative to its own origin,
                            // and the moving entity's at (i, j). Each side passes its own
                            // firstFloor, so only spaces on the same absolute floor can collide.
                            if (Physics.Physics.Collides(pEntity.physicsModel.GetSpacesAt(
                                surroundingsPosition.x - pEntity.positionOnMap.x,
                                surroundingsPosition.y - pEntity.positionOnMap.y),
                                pEntity.firstFloor, entity.physicsModel.GetSpacesAt(i, j),
                                entity.firstFloor))
                            {
                                // An overridable hit does not mark collisionsByCell, so a cell
                                // blocked only by overridable entities stays false.
                                if (overrideIfPossible && pEntity.physicsModel.canBeOverridden)
                                {
                                    if (!entitiesToOverride.Contains(pEntity))
                                    {
                                        entitiesToOverride.Add(pEntity);
                                    }
                                }
                                else
                                {
                                    collisionsByCell[i][j] = true;
                                    if (!entities.Contains(pEntity))
                                    {
                                        entities.Add(pEntity);
                                    }
                                }
                            }
                        }
                        catch(IndexOutOfRangeException e)
                        {
                            // Logs the cell listing gathered so far and goes on with the next
                            // entity, so one bad model does not stop the scan.
                            Debug.LogError(text);
                            Debug.LogError(e.StackTrace);
                        }
                    } 
                }
            }
            return (entities);
        }

        /// <summary>
        /// angle is expected to be 1 or −1 and turns the element a quarter turn inside a w×h frame,
        /// rewriting relativePosition. Positions are moved to centred coordinates, rotated as (x,
        /// y) → (−y·angle, x·angle), then moved back. Example, w = h = 3 with a 1×1 entity at (0,0)
        /// and angle 1: centred (−1,−1) becomes (1,−1), which maps back to (2,0) plus the di term.
        /// </summary>
        public static void RotateBuildingElementInstance(Building.BuildingElementInstance elementInstance,
            int angle, int w, int h)
        {
            float x = elementInstance.relativePosition.x; float y = elementInstance.relativePosition.y;

            //On se met au centre du batiment
            x -= (w - 1) / 2.0f; y -= (h - 1) / 2.0f;

            //On se met au centre de l'entité
            var physicsModel = elementInstance.GetEntity(false).physicsModel;
            // Shifting by half the entity size makes the rotation pivot on the entity's centre,
            // not its top cell, so entities wider than one cell land in place.
            x += (physicsModel.Width - 1) / 2.0f; y += (physicsModel.Height - 1) / 2.0f;

            //Si l'angle de rotation est 90° on adapte notre référence pour compenser la taille de l'entité
            if (angle == -1)
            {
                // For angle −1 the di correction is applied before Rotate, so it reads the
                // orientation held before the turn.
                x -= elementInstance.buildingElement.di[elementInstance.orientation];
            }

            //On applique les formules de rotation et on repasse au  sommet du batiment
            var newX = y * -1.0f * angle; y = x * angle; x = newX;

            // Called between the two di corrections so that each one sees the orientation on its
            // own side of the turn.
            elementInstance.Rotate(-angle);

            //Si l'angle de rotation est 90° on adapte notre référence pour compenser la taille de l'entité
            if (angle == 1)
            {
                // For angle 1 the correction comes after Rotate, so it uses whatever orientation
                // Rotate leaves.
                x += elementInstance.buildingElement.di[elementInstance.orientation];
            }

            //On se met au centre de l'entité
            physicsModel = elementInstance.GetEntity(false).physicsModel;
            // The model is fetched again because the entity returned after Rotate may have swapped
            // Width and Height.
            x -= (physicsModel.Width - 1) / 2.0f; y -= (physicsModel.Height - 1) / 2.0f;

            //On repasse au sommet du batiment
            x += (w - 1) / 2.0f; y += (h - 1) / 2.0f;

            // Truncation toward zero turns the half-cell centred values back into cell offsets.
            elementInstance.relativePosition.x = (int)x;
            elementInstance.relativePosition.y = (int)y;
        }

        /// <summary>
        /// True when the whole footprint lies in the square map: with size 10 and Width 3, x = 7
        /// fits (7+2 = 9 &lt; 10) but x = 8 does not.
        /// </summary>
        public static bool IsIncludedOnMap(MapEntity mapEntityPrefab,
            Vector2I position, LevelMap levelMap)
        {
            return (position.x >= 0 && position.y >= 0 && position.x + mapEntityPrefab.physicsModel.Width - 1 < levelMap.size && position.y + mapEntityPrefab.physicsModel.Height - 1 < levelMap.size);
        }

        /// <summary>
        /// Always turns by angle 1, rotating every element instance and then the constraints grid
        /// the same way.
        /// </summary>
        public static void RotateBuilding(Building.Building building)
        {
            var angle = 1;
            var elements = building.GetElementInstances(false);

            // A square frame of the larger side is used so each rotated element stays within the
            // same bounds whatever the building's aspect.
            var sideSize = Mathf.Max(building.physicsModel.Width, building.physicsModel.Height);
            foreach (var elementInstance in elements)
            {
                RotateBuildingElementInstance(elementInstance, angle, sideSize, sideSize);
            }

            // After rotation, OptimizeElementsPosition is called on the elements.
            building.OptimizeElementsPosition(true, false);

            // The constraints grid is converted to a real 2D array, rotated with the same angle as
            // the elements, then converted back for storage.
            building.constraints = GameObjectArray.RealArrayToFakeArray(
                Utility.RotateRectangleArray<GameObject>(
                    GameObjectArray.FakeArrayToRealArray(building.constraints), angle));
        }

        /// <summary>
        /// Uses the cell's own altitude, so the result is the raised position of that cell.
        /// </summary>
        public static Vector2 CellPositionToTransformPosition(MapCell mapCell)
        {
            return (CellPositionToTransformPosition(mapCell.I, mapCell.J, mapCell.Altitude));
        }

        //For static entities only
        public static Vector2 CellPositionToTransformPosition(int i, int j)
        {
            // Isometric projection: screen x follows i−j and screen y follows −(i+j). Cell (3,1)
            // gives (CELL_WIDTH, −2·CELL_HEIGHT).
            return (new Vector2((i - j) * MapCell.CELL_WIDTH / 2.0f, -(i + j) * MapCell.CELL_HEIGHT / 2.0f));
        }

        public static Vector2 CellPositionToTransformPosition(int i, int j, int altitude)
        {
            // Same projection with altitude added straight to y, so a higher cell draws higher by
            // exactly its altitude in world units.
            return (new Vector2((i - j) * MapCell.CELL_WIDTH / 2.0f, altitude - (i + j) * MapCell.CELL_HEIGHT / 2.0f));
        }

        /// <summary>
        /// Each entity goes back to its own positionOnMap, always with the default fade duration.
        /// </summary>
        public static void AddMapEntitiesWithFadeIn(List<MapEntity> entities, LevelMap levelMap, bool addEntityToParent)
        {
            foreach (var entity in entities)
            {
                AddMapEntityWithFadeIn(entity, levelMap, entity.positionOnMap, addEntityToParent, MapEntityRenderer.DEFAULT_FADE_DURATION);
            }
        }

        /// <summary>
        /// destroyEntity applies to every entity in the list.
        /// </summary>
        public static void RemoveMapEntitiesWithFadeOut(List<MapEntity> entities, LevelMap levelMap, bool destroyEntity = true)
        {
            foreach (var entity in entities)
            {
                RemoveMapEntityWithFadeOut(entity, levelMap, destroyEntity, MapEntityRenderer.DEFAULT_FADE_DURATION);
            }
        }

        /// <summary>
        /// The entity is registered in the map before the fade starts, so map lookups find it while
        /// it is still fading in; without a renderer it just appears.
        /// </summary>
        public static void AddMapEntityWithFadeIn(MapEntity newEntity, LevelMap levelMap, Vector2I position, bool addEntityToParent = true, float duration = MapEntityRenderer.DEFAULT_FADE_DURATION)
        {
            var mapEntityRenderer = newEntity.GetComponent<MapEntityRenderer>();

            levelMap.AddEntity(newEntity, position.x, position.y, addEntityToParent);
            if (mapEntityRenderer != null)
            {
                mapEntityRenderer.FadeIn(duration);
            }
        }

        /// <summary>
        /// With a renderer, removal is left to FadeOutThenDelete once the fade ends; without one,
        /// the entity is taken off the map at once.
        /// </summary>
        public static void RemoveMapEntityWithFadeOut(MapEntity entity, LevelMap levelMap, bool destroyEntity = true, float duration = MapEntityRenderer.DEFAULT_FADE_DURATION)
        {
            if (destroyEntity)
                entity.MarkedForDestroy = true; // need to do this before the FadeOutThenDelete sets the gameobject to inactive
            //then destroys

            var mapEntityRenderer = entity.GetComponent<MapEntityRenderer>();
            if (mapEntityRenderer != null)
            {
                mapEntityRenderer.FadeOutThenDelete(destroyEntity, duration);
            }
            else
            {
                levelMap.RemoveEntity(entity, destroyEntity);
            }
        }

        /// <summary>
        /// Cells sharing i+j have the same screen y at equal altitude under
        /// CellPositionToTransformPosition, so this index names a horizontal screen row, e.g. (3,1)
        /// and (1,3) both give 4.
        /// </summary>
        public static int GetLineIndex(Vector2I cellPos)
        {
            return GetLineIndex(cellPos.x, cellPos.y);
        }

        public static int GetLineIndex(int cellI, int cellJ)
        {
            return cellI + cellJ;
        }

        /// <summary>
        /// Returns the first entity in the cell's list whose spaces at this cell include the Center
        /// part on floor 1, or null if none does.
        /// </summary>
        public static MapEntity GetEntityOccupyingCenter(LevelMap levelMap, Vector2I pos)
        {
            var entities = levelMap.EntitiesByPos[pos.x][pos.y];
            foreach (var entity in entities)
            {
                if (PhysicallyOccupiesCenter(entity, pos))
                    return (entity);
            }
            return (null);
        }

        public static bool PhysicallyOccupiesCenter(MapEntity mapEntity, Vector2I pos)
        {
            return (Collides(mapEntity, pos, Jalmeria.Map.Physics.Physics.FloorPartEnum.Center));
        }

        /// <summary>
        /// Probes the Center part at absolute floor 0 (probe floor 0 + firstFloor UnderwaterFloor
        /// 0).
        /// </summary>
        public static bool PhysicallyOccupiesWaterCenter(MapEntity mapEntity, Vector2I pos)
        {
            PhysicalSpace waterCenter = new PhysicalSpace();
            waterCenter.floor = (int)Physics.Physics.FloorEnum.UnderwaterFloor;
            waterCenter.part = Physics.Physics.FloorPartEnum.Center;
            return (Collides(mapEntity, pos, new PhysicalSpace[] { waterCenter }, (int)Physics.Physics.FloorEnum.UnderwaterFloor));
        }

        /// <summary>
        /// Same probe, but with firstFloor Terrain (−1) the absolute floor checked is −1.
        /// </summary>
        public static bool PhysicallyOccupiesTerrain(MapEntity mapEntity, Vector2I pos)
        {
            PhysicalSpace waterCenter = new PhysicalSpace();
            waterCenter.floor = (int)Physics.Physics.FloorEnum.UnderwaterFloor;
            waterCenter.part = Physics.Physics.FloorPartEnum.Center;
            return (Collides(mapEntity, pos, new PhysicalSpace[] { waterCenter }, (int)Physics.Physics.FloorEnum.Terrain));
        }

        /// <summary>
        /// The probe sits at floor 0 with firstFloor Floor1, so it tests absolute floor 1 for the
        /// given part.
        /// </summary>
        public static bool Collides(MapEntity mapEntity, Vector2I pos, Physics.Physics.FloorPartEnum floorPartEnum)
        {
            PhysicalSpace probe = new PhysicalSpace();
            probe.floor = 0;
            probe.part = floorPartEnum;
            return (Collides(mapEntity, pos, new PhysicalSpace[] { probe }, (int)Physics.Physics.FloorEnum.Floor1));
        }

        /// <summary>
        /// pos must lie inside the entity's footprint, since the model is indexed by pos minus
        /// positionOnMap.
        /// </summary>
        public static bool Collides(MapEntity mapEntity, Vector2I pos, PhysicalSpace[] physicalSpaces, int firstFloor)
        {
            var mapEntitySpace = mapEntity.physicsModel.GetSpacesAt(
                pos.x - mapEntity.positionOnMap.x, pos.y - mapEntity.positionOnMap.y);

            return (Physics.Physics.Collides(mapEntitySpace,
                mapEntity.firstFloor, physicalSpaces, firstFloor));
        }

        /// <summary>
        /// Integer division gives the centre for odd sizes and the cell just past the middle for
        /// even ones: x 10 with Width 4 gives 12.
        /// </summary>
        public static Vector2I GetCenterPosition(MapEntity mapEntity)
        {
            return (new Vector2I(mapEntity.positionOnMap.x +
                mapEntity.physicsModel.Width / 2, mapEntity.positionOnMap.y + mapEntity.physicsModel.Height / 2));
        }

        /// <summary>
        /// The last footprint cell has the largest i+j, so it is drawn lowest on screen.
        /// </summary>
        public static Vector2I GetSouthernPosition(MapEntity mapEntity)
        {
            return (new Vector2I(mapEntity.positionOnMap.x + mapEntity.physicsModel.Width - 1, mapEntity.positionOnMap.y + mapEntity.physicsModel.Height - 1));
        }

        /// <summary>
        /// Clamps an out-of-range skin index to the last skin and returns the renderers it changed;
        /// an empty list means nothing was modified.
        /// </summary>
        public static List<MonoBehaviour> TryCleanEntity(MapEntity entity)
        {
            var results = new List<MonoBehaviour>();

            var simpleRenderer = entity.GetComponent<SimpleRenderer>();

            if (simpleRenderer != null)
            {
                if (simpleRenderer.graphics == null)
                {
                    Debug.Log(entity.name + "'s SimpleRenderer has no graphics");
                }
                else if (simpleRenderer.skinIndex >= simpleRenderer.graphics.SkinCount)
                {
                    simpleRenderer.skinIndex = simpleRenderer.graphics.SkinCount - 1;
                    results.Add(simpleRenderer);
                }
            }
            return (results);
        }
        #endregion

        /// <summary>
        /// Fire-and-forget: the AltitudeAnim instance lives only as long as the tween holds its
        /// completion callback.
        /// </summary>
        public static void TweenAltitude(MapCell cell, int destAlt, float duration = 0.5f)
        {
            new AltitudeAnim(destAlt, cell).StartAnim(duration);
        }

        /// <summary>
        /// Holds the target altitude and the cell so the completion callback can finish the change
        /// after the tween.
        /// </summary>
        class AltitudeAnim
        {
            int destAlt;
            MapCell cell;

            public AltitudeAnim(int destAlt, MapCell cell)
            {
                this.destAlt = destAlt;
                this.cell = cell;
            }

            public void StartAnim(float duration = 0.5f)
            {
                // The offset uses Altitude read at start, e.g. localY 10, Altitude 2, destAlt 5
                // tweens to 13. Altitude stays at its old value until the tween completes.
                cell.transform.DOLocalMoveY(cell.transform.localPosition.y + destAlt - cell.Altitude,
                    duration).OnComplete(OnComplete);
            }

            void OnComplete()
            {
                // Altitude is committed only here, so code reading it during the tween sees the
                // old value.
                cell.Altitude = destAlt; 
                var levelMap = cell.GetComponentInParent<LevelMap>();
                // The cells at I−1 and J−1 are redrawn because their terrain rendering depends on
                // this cell's new height; each check skips a neighbour that would fall off the map
                // at row or column 0.
                if (cell.I > 0)
                {
                    levelMap.GetEntityComponentAtPos<TerrainRenderer>(cell.I - 1, cell.J, null).UpdateRenderer(levelMap);
                }
                if (cell.J > 0)
                {
                    levelMap.GetEntityComponentAtPos<TerrainRenderer>(cell.I, cell.J - 1, null).UpdateRenderer(levelMap);
                }
            }
        }

        #region Water
        /// <summary>
        /// Only the four straight neighbours are checked.
        /// </summary>
        public static bool HasSeaNeighbour(LevelMap levelMap, Vector2I pos)
        {
            var neighbourPositions = GetNeighbourPositions(levelMap, pos);

            foreach (var neighbourPosition in neighbourPositions)
            {
                if (IsSea(neighbourPosition, levelMap))
                {
                    return (true);
                }
            }
            return (false);
        }

        public static bool IsRiver(Vector2I pos, LevelMap levelMap)
        {
            var waterAltitude = GetWaterAltitude(pos, levelMap);
            // River means water whose surface is above 0 and above the ground, i.e. water height
            // greater than 0 at a positive surface altitude.
            return (waterAltitude > 0 && waterAltitude > levelMap.GetCell(pos).Altitude);
        }

        public static bool IsSea(Vector2I pos, LevelMap levelMap)
        {
            var waterAltitude = GetWaterAltitude(pos, levelMap);
            // True only when the surface sits at altitude 0 and the ground beneath is lower, so a
            // sea cell has negative ground altitude.
            return (waterAltitude == 0 && waterAltitude > levelMap.GetCell(pos).Altitude);
        }

        /// <summary>
        /// includeDiagonals picks between the 4- and 8-offset tables.
        /// </summary>
        public static List<Vector2I> GetNeighbourPositions(LevelMap levelMap, Vector2I pos, bool includeDiagonals = false)
        {
            return (GetNeighbourPositions(levelMap, pos, includeDiagonals ? STRAIGHT_AND_DIAGONAL_NEIGHBOUR_VECTORS : STRAIGHT_NEIGHBOUR_VECTORS));
        }

        public static List<MapCell> GetNeighbours(LevelMap levelMap, Vector2I pos, bool includeDiagonals = false)
        {
            return (GetNeighbours(levelMap, pos, includeDiagonals ? STRAIGHT_AND_DIAGONAL_NEIGHBOUR_VECTORS : STRAIGHT_NEIGHBOUR_VECTORS));
        }

        /// <summary>
        /// Positions failing IsValidPosition are dropped, so edge cells return fewer entries.
        /// </summary>
        public static List<Vector2I> GetNeighbourPositions(LevelMap levelMap, Vector2I referenceCellPos, Vector2I[] neighbourVectors)
        {
            var neighbourPositions = new List<Vector2I>();
            foreach (var neighbourVector in neighbourVectors)
            {
                var cellPos = referenceCellPos + neighbourVector;
                if (levelMap.IsValidPosition(cellPos))
                {
                    neighbourPositions.Add(cellPos);
                }
            }

            return (neighbourPositions);
        }

        /// <summary>
        /// Same as GetNeighbourPositions but returns the cells, skipping ones GetCellIfPossible
        /// gives as null.
        /// </summary>
        public static List<MapCell> GetNeighbours(LevelMap levelMap, Vector2I referenceCellPos, Vector2I[] neighbourVectors)
        {
            var neighbours = new List<MapCell>();
            foreach (var neighbourVector in neighbourVectors)
            {
                var cell = levelMap.GetCellIfPossible(referenceCellPos + neighbourVector);
                if (cell != null)
                {
                    neighbours.Add(cell);
                }
            }
            return (neighbours);
        }

        /// <summary>
        /// Manages one waterfall at origPos for the neighbour at origPos + (di, dj): it is created
        /// or resized when that neighbour's water surface is higher, and removed otherwise. Nothing
        /// happens when the neighbour is off the map.
        /// </summary>
        public static void UpdateWaterfallAtPosIfPositionValid(LevelMap levelMap, Vector2I origPos, 
            int di, int dj, WaterfallRenderer waterfallRenderer, GameObject prefab)
        {
            var wfPos = new Vector2I(origPos.x + di, origPos.y + dj);

            if (levelMap.IsValidPosition(wfPos))
            {
                // Example: neighbour surface 5 and origPos surface 2 give 3, the waterfall height.
                var altDiff = GetWaterDiff(levelMap, origPos, di, dj);
                if (altDiff > 0)
                {
                    if (waterfallRenderer == null)
                    {
                        // The clone is renamed to the prefab name so it does not carry Unity's
                        // "(Clone)" suffix.
                        var go = GameObject.Instantiate(prefab);
                        waterfallRenderer = go.GetComponent<WaterfallRenderer>();
                        waterfallRenderer.name = prefab.name;
                        var entity = waterfallRenderer.GetComponent<MapEntity>();
                        waterfallRenderer.height = altDiff;
                        // The entity is parented under the map's entity root without keeping world
                        // position, and is registered at origPos, not at the higher neighbour.
                        entity.transform.SetParent(levelMap.GetEntitiesParent(), false);
                        levelMap.AddEntity(waterfallRenderer.GetComponent<MapEntity>(), origPos);
                    }
                    else
                    {
                        waterfallRenderer.height = altDiff;
                        waterfallRenderer.UpdateRenderer(levelMap);
                    }
                }
                else if (waterfallRenderer != null)
                {
                    // A zero or negative difference removes an existing waterfall, since no drop
                    // remains.
                    levelMap.RemoveEntity(waterfallRenderer.GetComponent<MapEntity>());
                }
            }
        }

        /// <summary>
        /// Returns the neighbour's surface minus origPos's surface when the neighbour holds water,
        /// else 0. A UnityException during the lookups also yields 0. The result can be negative.
        /// </summary>
        public static int GetWaterDiff(LevelMap levelMap, Vector2I origPos, int di, int dj)
        {
            try
            {
                var wfPos = new Vector2I(origPos.x + di, origPos.y + dj);
                if (MapUtility.GetWaterHeight(wfPos, levelMap) > 0)
                {
                    return (MapUtility.GetWaterAltitude(wfPos, levelMap) -
                            MapUtility.GetWaterAltitude(origPos, levelMap));
                }
            }
            catch (UnityException) { }

            return (0);
        }

        /// <summary>
        /// The NW waterfall tracks the neighbour at i−1 and the NE one the neighbour at j−1.
        /// </summary>
        public static void UpdateWaterfallsAtPos(LevelMap levelMap, Vector2I pos, GameObject nwWaterfallPrefab, GameObject neWaterfallPrefab)
        {
            var entities = levelMap.GetEntityComponentsAtPos<WaterfallRenderer>(pos);

            WaterfallRenderer nwWaterfallRenderer = null, neWaterfallRenderer = null;

            foreach (var entity in entities)
            {
                // Any non-NW renderer counts as NE, and when several share an orientation the last
                // one in the list wins.
                if (entity.orientation == WaterfallRenderer.WaterfallOrientation.NW)
                {
                    nwWaterfallRenderer = entity;
                }
                else
                {
                    neWaterfallRenderer = entity;
                }
            }

            UpdateWaterfallAtPosIfPositionValid(levelMap, pos, -1, 0, nwWaterfallRenderer, nwWaterfallPrefab);
            UpdateWaterfallAtPosIfPositionValid(levelMap, pos, 0, -1, neWaterfallRenderer, neWaterfallPrefab);
        }
        #endregion
        public static void RemoveEntitiesAtPosWithFadeOut(LevelMap levelMap, Vector2I position, MapEntity[] entitiesToKeep)
        {
            // The cell's list is copied so the loop is not affected if a removal changes it.
            var entities = new List<MapEntity>(levelMap.EntitiesByPos[position.x][position.y]);
            for (int i = 0; i < entities.Count; ++i)
            {
                if (!Utility.Contains<MapEntity>(entitiesToKeep, entities[i]))
                {
                    RemoveMapEntityWithFadeOut(entities[i], levelMap);
                }
            }
        }

        /// <summary>
        /// Removes everything at the cell except Terrain and SoilLayer entities, water ones when
        /// exceptWaterToo is set, and those listed in additionalEntitiesToKeep.
        /// </summary>
        public static void RemoveEntitiesExceptTerrainAndSoilLayerAtPos(LevelMap levelMap, Vector2I position, MapEntity[] additionalEntitiesToKeep,
            bool exceptWaterToo = false, bool fadeOut = true)
        {
            var entities = new List<MapEntity>(levelMap.EntitiesByPos[position.x][position.y]);
            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].GetComponent<Terrain>() == null && entities[i].GetComponent<SoilLayer>() == null)
                {
                    if (!exceptWaterToo || entities[i].GetComponent<WaterRenderer>() == null)
                    {
                        if (!Utility.Contains<MapEntity>(additionalEntitiesToKeep, entities[i]))
                        {
                            if (fadeOut)
                            {
                                RemoveMapEntityWithFadeOut(entities[i], levelMap);
                            }
                            else
                            {
                                // Without fadeOut the entity is removed at once through
                                // LevelMap.RemoveEntity with its default arguments.
                                levelMap.RemoveEntity(entities[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the Grass layer by its layerIndex, not by position in the list; null when the cell
        /// has none.
        /// </summary>
        public static SoilLayer GetTopSoilLayer(LevelMap levelMap, Vector2I position)
        {
            var soilLayers = levelMap.GetEntityComponentsAtPos<SoilLayer>(position);
            foreach (var soilLayer in soilLayers)
            {
                if (soilLayer.layerIndex == SoilLayer.LayerEnum.Grass)
                {
                    return (soilLayer);
                }
            }
            return (null);
        }

        /// <summary>
        /// Snow is refused if any non-ignored entity fills the Center, or the Ground unless
        /// ignoreFirstFloorGround is set, on absolute floor 1.
        /// </summary>
        public static bool CanAddSnow(LevelMap levelMap, Vector2I position, bool ignoreFirstFloorGround = false, List<MapEntity> ignoreEntities = null)
        {
            var entities = levelMap.EntitiesByPos[position.x][position.y];

            // Array elements are filled by writing fields of fresh entries, so PhysicalSpace is a
            // value type and each probe starts at floor 0.
            var physicalSpaces = new PhysicalSpace[ignoreFirstFloorGround ? 1 : 2];
            physicalSpaces[0].part = Physics.Physics.FloorPartEnum.Center;
            if (!ignoreFirstFloorGround)
            {
                physicalSpaces[1].part = Physics.Physics.FloorPartEnum.Ground;
            }
            foreach (var entity in entities)
            {
                if (ignoreEntities == null || !ignoreEntities.Contains(entity))
                {
                    // The water test sits inside the loop, so it decides the result only when at
                    // least one non-ignored entity is listed at the cell.
                    if (MapUtility.GetWaterHeight(position, levelMap) > 0 ||
                        Collides(entity, position, physicalSpaces, (int)Physics.Physics.FloorEnum.Floor1))
                    {
                        return (false);
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Clones and initialises a map entity without adding it to the map. The prefab's object
        /// must carry a MapEntity, because OnInit is called on it unchecked.
        /// </summary>
        public static T InstantiateMapEntity<T>(T prefab, LevelMap levelMap) where T : MonoBehaviour
        {
            var clone = GameObject.Instantiate(prefab);
            clone.name = prefab.name;

            var mapEntity = clone.GetComponent<MapEntity>();
            // MapEntity is initialised before its renderer.
            mapEntity.OnInit(levelMap);

            var mapEntityRenderer = clone.GetComponent<MapEntityRenderer>();
            if (mapEntityRenderer != null)
            {
                mapEntityRenderer.OnInit();
            }

            return (clone);
        }

        /// <summary>
        /// True as soon as any neighbour has no water.
        /// </summary>
        public static bool HasGroundNeighbour(LevelMap levelMap, Vector2I position, bool includeDiagonals = false)
        {
            var neighbourPositions = MapUtility.GetNeighbourPositions(levelMap, position, includeDiagonals);

            foreach (var neighbourPos in neighbourPositions)
            {
                if (MapUtility.GetWaterHeight(neighbourPos, levelMap) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bounds are half-open: origin inclusive, origin + Width or Height exclusive.
        /// </summary>
        public static bool IsInMapEntityArea(MapEntity mapEntity, Vector2I pos)
        {
            return (pos.x >= mapEntity.positionOnMap.x && pos.y >= mapEntity.positionOnMap.y &&
                        pos.x < mapEntity.positionOnMap.x + mapEntity.physicsModel.Width &&
                        pos.y < mapEntity.positionOnMap.y + mapEntity.physicsModel.Height);
        }

        /// <summary>
        /// Matches by PrefabIdentifier id, so searchedEntity itself is included when it stands at
        /// that cell. Every entity there must carry a PrefabIdentifier.
        /// </summary>
        public static List<MapEntity> FindSimilarEntities(MapEntity searchedEntity, LevelMap levelMap, Vector2I position)
        {
            List<MapEntity> similarEntities = new List<MapEntity>();

            var searchedEntityId = searchedEntity.GetComponent<PrefabIdentifier>().id;
            var entities = levelMap.EntitiesByPos[position.x][position.y];
            foreach (var entity in entities)
            {
                if (entity.GetComponent<PrefabIdentifier>().id == searchedEntityId)
                {
                    similarEntities.Add(entity);
                }
            }

            return (similarEntities);
        }

        public static int GetCellLineIndex(Vector2I pos)
        {
            return GetCellLineIndex(pos.x, pos.y);
        }

        /// <summary>
        /// Same value as GetLineIndex: i + j.
        /// </summary>
        public static int GetCellLineIndex(int i, int j)
        {
            return i + j;
        }

        public static void UpdateColliderOffset(MapCell cell, int waterHeight, int additionnalOffset = 0)
        {
            var polygonCollider = cell.GetComponent<PolygonCollider2D>();
            // Only the y offset changes: water height clamped at 0 plus the extra offset, e.g.
            // height 3 and extra 1 give 4.
            polygonCollider.offset = new Vector2(polygonCollider.offset.x, Mathf.Max(0, waterHeight) +
                additionnalOffset);
        }

        public static void UpdateColliderOffset(MapCell cell)
        {
            // Uses the cell's current water height and no extra offset.
            UpdateColliderOffset(cell, GetWaterHeight(cell.Position, cell.GetComponentInParent<LevelMap>()), 0);
        }

        /// <summary>
        /// Asks every MapEntityRenderer at the cell to redraw against the map.
        /// </summary>
        public static void UpdateRenderers(Vector2I position, LevelMap levelMap)
        {
            var mapEntityRenderers = levelMap.GetEntityComponentsAtPos<MapEntityRenderer>(position);

            foreach (var mapEntityRenderer in mapEntityRenderers)
            {
                mapEntityRenderer.UpdateRenderer(levelMap);
            }
        }

        /***
         * Want a river at the same height because else we'll have to add a beach THEN an estuary
         * and because you won't ever need a river neighbour if it's not at the same height
         */
        public static bool HasRiverNeighbour(Vector2I pos, LevelMap levelMap)
        {
            var neighbourPositions = GetNeighbourPositions(levelMap, pos);

            foreach (var neighbourPosition in neighbourPositions)
            {
                // The neighbour must hold water whose surface is not at altitude 0.
                if (GetWaterHeight(neighbourPosition, levelMap) > 0 && GetWaterAltitude(neighbourPosition, levelMap) != 0)
                {
                    return (true);
                }
            }
            return (false);
        }
    } 
}

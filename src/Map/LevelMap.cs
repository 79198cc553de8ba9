/*
 * Keeps a square size-by-size grid of map cells, stored as Column and Cell children under the
 * Cells transform, along with the map entities placed on that grid. Adding an entity parents it
 * under the Entities transform and records it in a lazily built per-cell index. It also creates
 * one CellElement object per footprint cell and then hands off to the entity's renderer; removal
 * undoes the same layers. Queries for altitude, neighbours and components at a position read
 * either the cell hierarchy or the index, so both must match the size field. Pointer events on
 * cells are relayed to registered listeners, and a separate routine lays out sea block sprites
 * around the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Jalmeria.Map.Renderer;

namespace Jalmeria.Map
{
    [DisallowMultipleComponent]
    public class LevelMap : ExposeProperty.ExposableMonobehaviour
    {
        /// <summary>
        /// GetAltDiff returns this for any neighbour outside the grid, as if that neighbour were 90
        /// lower than the base cell.
        /// </summary>
        public const int ALT_DIFF_AT_BORDERS = 90;

        /// <summary>
        /// Side length of the square grid; valid coordinates run from 0 to size - 1 on both axes,
        /// and the Cells hierarchy, the index and the sea block layout all depend on it.
        /// </summary>
        public int size;

        public string mapName;

        /// <summary>A prefab that contains an empty map cell.</summary>
        public GameObject emptyCellPrefab;

        /// <summary>The climate on the map.</summary>
        public Climate climate;

        public Calendar calendar;

        public MapEntity[] enableOnLevelStart;

        /// <summary>
        /// Parent for the cell elements of entities whose renderer is moving; those elements belong
        /// to no cell, so they are found again by scanning this transform.
        /// </summary>
        public Transform movingElementsTransform;

        public Transform seaBlocksContainer;
        public SpriteRenderer seaBlockPrefab;

        /// <summary>
        /// The switch in DirectionToVector decides each offset; these numeric values play no part
        /// in it.
        /// </summary>
        public enum Direction : int
        {
            N = 0,
            S,
            E,
            W,
            NW,
            SW,
            NE,
            SE
        }

        /// <summary>
        /// Read only while an entity is being added to the map; changing it later leaves the
        /// colliders of entities already on the map as they are.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private bool disableElementColliders;

        /// <summary>
        /// Notified in insertion order; the same listener can be added twice and is then called
        /// twice.
        /// </summary>
        private List<LevelMapListener> listeners = new List<LevelMapListener>();

        /// <summary>
        /// Spatial index where entitiesByPos[x][y] lists every entity whose footprint covers cell
        /// (x, y); it stays null until Init, InitEntitiesByPos or the first read of EntitiesByPos
        /// builds it.
        /// </summary>
        private List<MapEntity>[][] entitiesByPos;

        [ExposeProperty]
        public bool DisableElementColliders { get {
                return disableElementColliders;
            } set {
                disableElementColliders = value;
            } }

        public List<MapEntity>[][] EntitiesByPos {
            get {
                // Reading the property builds the index on demand, so callers never see null; code
                // that must not trigger the build reads the field instead, as AddEntity does.
                if (entitiesByPos == null) {
                    InitEntitiesByPos();
                }

                return entitiesByPos;
            }
        }

        /// <summary>
        /// Rebuilds the index from scratch: allocates an empty list per cell, then adds each active
        /// entity under Entities at its current position and footprint. Calling it again discards
        /// the previous lists.
        /// </summary>
        public void InitEntitiesByPos() {
            entitiesByPos = new List<MapEntity>[size][];
            for (int i = 0; i < size; i++) {
                entitiesByPos[i] = new List<MapEntity>[size];
                for (int j = 0; j < size; j++) {
                    entitiesByPos[i][j] = new List<MapEntity>();
                }
            }

            MapEntity[] entities = GetEntities();
            foreach (MapEntity entity in entities) {
                UpdateEntitiesByPos(entity, true);
            }
        }

        /// <summary>
        /// Adds or removes the entity in every cell of its Width by Height footprint starting at
        /// positionOnMap, so removal must run with the same position used for addition. An entity
        /// at (3, 5) with a 2 by 1 footprint touches cells (3, 5) and (4, 5). There is no bounds
        /// check, so a footprint reaching past size throws.
        /// </summary>
        private void UpdateEntitiesByPos(MapEntity entity, bool add) {
            for (int i = 0; i < entity.physicsModel.Width; i++) {
                for (int j = 0; j < entity.physicsModel.Height; j++) {
                    if (add) {
                        // A duplicate is logged but still added, leaving two entries; a single
                        // removal clears only the first one.
                        if (EntitiesByPos[entity.positionOnMap.x + i][entity.positionOnMap.y + j].Contains(entity)) {
                            Debug.LogError("Add already added entity " + entity + " " + entity.positionOnMap + " " + add);
                        }
                        EntitiesByPos[entity.positionOnMap.x + i][entity.positionOnMap.y + j].Add(entity);
                    } else {
                        EntitiesByPos[entity.positionOnMap.x + i][entity.positionOnMap.y + j].Remove(entity);
                    }
                }
            }
        }

        void Start() {
        }

        /// <summary>
        /// Looked up by name on each access; GetCell relies on its children being in column order
        /// and each column's children in row order.
        /// </summary>
        public Transform Cells { get { return transform.Find("Cells"); } }

        /// <summary>
        /// When true, AddEntityToMap skips the renderer's AddToMap call but still creates cell
        /// elements and handles colliders and animators.
        /// </summary>
        public static bool NO_GRAPHICS_MODE = false;

        /// <summary>
        /// Rebuilds the cell elements of every active entity under Entities at load; removing first
        /// clears elements saved with the scene, so re-adding does not double them. The index is
        /// not touched here and is built on first use.
        /// </summary>
        void Awake() {
            MapEntity[] entities = GetEntities();
            foreach (MapEntity entity in entities) {
                RemoveEntityFromMap(entity);
                AddEntityToMap(entity);
            }
        }

        public Transform GetEntitiesParent() {
            return transform.Find("Entities");
        }

        public void AddEntity(MapEntity entity, Vector2I position, bool addEntityToParent = true) {
            AddEntity(entity, position.x, position.y, addEntityToParent);
        }

        /// <summary>
        /// Overwrites the entity's position before adding, so the index and the cell elements use
        /// the new coordinates.
        /// </summary>
        public void AddEntity(MapEntity entity, int i, int j, bool addEntityToParent = true) {
            entity.positionOnMap.x = i;
            entity.positionOnMap.y = j;
            AddEntity(entity, addEntityToParent);
        }

        /// <summary>
        /// Pass updateEntitiesByPos false when the entity is already in the index. While the index
        /// is not built yet, the entity is left to its lazy build from the entities under Entities.
        /// </summary>
        public void AddEntity(MapEntity entity, bool addEntityToParent = true, bool updateEntitiesByPos = true) {
            if (addEntityToParent) {
                entity.transform.SetParent(GetEntitiesParent(), false);
            }
            if (updateEntitiesByPos && entitiesByPos != null) {
                UpdateEntitiesByPos(entity, true);
            }
            AddEntityToMap(entity);
        }



        /// <summary>
        /// Only root entities, those with no parentEntity, get cell elements here; child entities
        /// are skipped entirely. One GameObject carrying a CellElement is made per footprint cell
        /// and placed under the matching cell, or under movingElementsTransform for moving
        /// renderers.
        /// </summary>
        private void AddEntityToMap(MapEntity entity) {
            if (entity.parentEntity == null) {
                MapEntityRenderer renderer = entity.GetComponent<MapEntityRenderer>();

                bool moving = renderer == null ? false : renderer.moving;

                for (int i = 0; i < entity.physicsModel.Width; i++) {
                    for (int j = 0; j < entity.physicsModel.Height; j++) {
                        GameObject go = new GameObject(entity.name);
                        var element = go.AddComponent<CellElement>();
                        element.MapEntity = entity;
                        // Elements of moving entities all go under one transform regardless of
                        // footprint, which is why RemoveEntityFromMap finds them by scanning
                        // instead of by cell.
                        go.transform.SetParent(moving ? movingElementsTransform : GetCell(entity.positionOnMap.x + i, entity.positionOnMap.y + j).transform, false);

                        // Negating the x scale mirrors each footprint element horizontally.
                        if (renderer != null && renderer.flipX) {
                            var scale = element.transform.localScale;
                            element.transform.localScale = new Vector3(scale.x * -1, scale.y, scale.z);
                        }
                    }
                }


                entity.AddedToMap = true;
                if (renderer != null) {
                    if (!NO_GRAPHICS_MODE) {
                        renderer.AddToMap(this);
                    }

                    // Colliders are disabled only for static entities, on the elements the
                    // renderer reports after AddToMap has run; in no-graphics mode AddToMap is
                    // skipped before this lookup.
                    if (disableElementColliders && !moving) {
                        CellElement[][] cellElements = renderer.GetCellElements(this);

                        foreach (CellElement[] rowElements in cellElements) {
                            foreach (CellElement element in rowElements) {
                                Collider2D[] colliders = element.GetComponentsInChildren<Collider2D>();

                                foreach (Collider2D collider in colliders) {
                                    collider.enabled = false;
                                }
                            }
                        }
                    }
                    // Starts the current animation at a random point so that copies of the same
                    // entity do not play in step.
                    Animator animator = entity.GetComponent<Animator>();
                    if (animator != null) {
                        RandomizeAnimationFrame(animator);
                    }
                }
            }

        }

        /// <summary>
        /// Only active MapEntity components are returned, since GetComponentsInChildren skips
        /// inactive objects by default; entities nested under another entity are included.
        /// </summary>
        public MapEntity[] GetEntities() {
            return GetEntitiesParent().GetComponentsInChildren<MapEntity>();
        }

        /// <summary>
        /// Moves an entity in the index only: it is removed at the old position before that is
        /// overwritten, then re-added at newPos. Its cell elements and sprites stay where they are.
        /// </summary>
        public void ChangeMovingEntityPosKeepingSprites(MapEntity mapEntity, Vector2I newPos) {
            UpdateEntitiesByPos(mapEntity, false);
            mapEntity.positionOnMap = newPos;
            UpdateEntitiesByPos(mapEntity, true);
        }

        /// <summary>
        /// Clears cell elements first, then the index entry, while positionOnMap still holds the
        /// position used when adding. If the index is not yet built, reading it here builds it with
        /// this entity included and then removes it.
        /// </summary>
        public void RemoveEntity(MapEntity entity, bool destroyEntity = true) {
            RemoveEntityFromMap(entity);
            UpdateEntitiesByPos(entity, false);

            if (destroyEntity) {
                // Deactivating first makes GetEntities and other default GetComponentsInChildren
                // searches skip the entity immediately, whenever the destroy itself takes effect.
                entity.MarkedForDestroy = true;
                entity.gameObject.SetActive(false);
                Utility.Destroy(entity.gameObject);
            }
        }

        private void RemoveEntityFromMap(MapEntity entity) {
            if (entity.parentEntity == null) {
                MapEntityRenderer renderer = entity.GetComponent<MapEntityRenderer>();

                bool moving = renderer == null ? false : renderer.moving;


                // Elements of moving entities are matched by reference under
                // movingElementsTransform; static ones are looked up in each footprint cell, and a
                // cell with no element for the entity is skipped.
                if (moving) {
                    List<CellElement> movingElements = GetMovingElementsFromEntity(entity);

                    foreach (CellElement element in movingElements) {
                        element.gameObject.SetActive(false);
                        Utility.Destroy(element.gameObject);
                    }
                } else {
                    for (int i = 0; i < entity.physicsModel.Width; i++) {
                        for (int j = 0; j < entity.physicsModel.Height; j++) {
                            CellElement cellElement = GetCell(entity.positionOnMap.x + i, entity.positionOnMap.y + j).GetElementFromEntity(entity);

                            if (cellElement != null) {
                                cellElement.gameObject.SetActive(false);
                                Utility.Destroy(cellElement.gameObject);
                            }
                        }
                    }
                }

                entity.AddedToMap = false;

                // Unity's overloaded equality reports a destroyed object as null, which is the
                // case this branch detects.
                if (entity == null) {
                    Debug.Log("Entity to remove has been manually deleted");
                } else if (renderer != null) {
                    renderer.RemoveFromMap(this);
                }
            }
        }

        /// <summary>
        /// Largest GetAltDiff over the given directions; for example, diffs of 3, -2 and 90 give
        /// 90. With no directions the value stays null and the cast throws
        /// InvalidOperationException.
        /// </summary>
        public int GetMaxAltDiff(Vector2I basePosition, params Direction[] directions) {
            int? maxAltDiff = null;

            foreach (Direction direction in directions) {
                int altDiff = GetAltDiff(basePosition, direction);

                if (maxAltDiff == null || maxAltDiff < altDiff) {
                    maxAltDiff = altDiff;
                }
            }

            return (int)maxAltDiff;
        }

        /// <summary>
        /// Base altitude minus neighbour altitude, so a positive value means the base cell is
        /// higher: base 5 and neighbour 2 give 3. A neighbour off the grid yields
        /// ALT_DIFF_AT_BORDERS; the base position itself is not range-checked.
        /// </summary>
        public int GetAltDiff(Vector2I basePosition, Direction direction) {
            Vector2I otherPosition = basePosition + DirectionToVector(direction);

            if (otherPosition.x < 0 || otherPosition.y < 0 || otherPosition.x >= size || otherPosition.y >= size) {
                return ALT_DIFF_AT_BORDERS;
            } else {
                return GetCell(basePosition).Altitude - GetCell(otherPosition).Altitude;
            }
        }

        /// <summary>
        /// Each direction changes x and y by at most one, and opposite directions give opposite
        /// vectors, for example N is (-1, -1) and S is (1, 1). A value outside the enum falls
        /// through to (0, 0).
        /// </summary>
        public static Vector2I DirectionToVector(Direction direction) {
            switch (direction) {
                case Direction.N:
                    return new Vector2I(-1, -1);
                case Direction.NE:
                    return new Vector2I(0, -1);
                case Direction.E:
                    return new Vector2I(1, -1);
                case Direction.SE:
                    return new Vector2I(1, 0);
                case Direction.S:
                    return new Vector2I(1, 1);
                case Direction.SW:
                    return new Vector2I(0, 1);
                case Direction.W:
                    return new Vector2I(-1, 1);
                case Direction.NW:
                    return new Vector2I(-1, 0);
            }
            return new Vector2I(0, 0);
        }

        /// <summary>
        /// Swaps the components and negates one: clockwise maps (1, 0) to (0, 1) and (0, 1) to (-1,
        /// 0), and the other sense undoes it.
        /// </summary>
        public static Vector2I NinetyDegreeRotation(Vector2I v, bool clockwise = true) {
            return clockwise ? new Vector2I(-v.y, v.x) : new Vector2I(v.y, -v.x);
        }

        public bool CellExists(Vector2I position) {
            return CellExists(position.x, position.y);
        }

        /// <summary>
        /// Same bounds test as IsValidPosition and GetCellIfPossible.
        /// </summary>
        public bool CellExists(int i, int j) {
            return i >= 0 && j >= 0 && i < size && j < size;
        }

        public MapCell GetCellIfPossible(Vector2I position) {
            return GetCellIfPossible(position.x, position.y);
        }

        /// <summary>
        /// Returns null instead of reaching GetChild with coordinates outside the grid.
        /// </summary>
        public MapCell GetCellIfPossible(int i, int j) {
            if (i < 0 || j < 0 || i >= size || j >= size) {
                return null;
            } else {
                return GetCell(i, j);
            }
        }

        /// <summary>
        /// Indexes the Cells hierarchy by child order, so i selects the column and j the cell
        /// within it; out-of-range values go straight to GetChild.
        /// </summary>
        public MapCell GetCell(int i, int j) {
            return Cells.GetChild(i).GetChild(j).GetComponent<MapCell>();
        }

        public MapCell GetCell(Vector2I position) {
            return GetCell(position.x, position.y);
        }


        /// <summary>
        /// Each pointer method forwards the event to every listener in registration order;
        /// listeners must not be added or removed from inside a callback, because the list is being
        /// enumerated.
        /// </summary>
        public void MouseEnterCell(MapCell cell) {
            foreach (LevelMapListener listener in listeners) {
                listener.MouseEnterCell(cell);
            }
        }

        public void MouseExitCell(MapCell cell) {
            foreach (LevelMapListener listener in listeners) {
                listener.MouseExitCell(cell);
            }
        }

        public void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button) {
            foreach (LevelMapListener listener in listeners) {
                listener.MouseDownOnCell(cell, button);
            }
        }

        public void MouseUpOnCell(MapCell cell, PointerEventData.InputButton button) {
            foreach (LevelMapListener listener in listeners) {
                listener.MouseUpOnCell(cell, button);
            }
        }

        public void MouseDragOnCell(MapCell cell, Vector2 delta) {
            foreach (LevelMapListener listener in listeners) {
                listener.MouseDragOnCell(cell, delta);
            }
        }

        public void AddListener(LevelMapListener listener) {
            listeners.Add(listener);
        }

        public void RemoveListener(LevelMapListener listener) {
            listeners.Remove(listener);
        }

        /// <summary>
        /// Works from a snapshot array, so destroying entities does not disturb the loop; only
        /// active entities are removed.
        /// </summary>
        public void RemoveAllEntities() {
            MapEntity[] entities = GetEntities();
            foreach (MapEntity entity in entities) {
                RemoveEntity(entity, true);
            }
        }

        /// <summary>
        /// The true argument selects addEntityToParent on the bool overload, so each entity is
        /// reparented under Entities at its existing positionOnMap.
        /// </summary>
        public void AddEntities(MapEntity[] entities) {
            foreach (MapEntity entity in entities) {
                AddEntity(entity, true);
            }
        }

        public T[] ListMapEntitiesWithComponent<T>(bool includeInactive = false) {
            return GetEntitiesParent().GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Copies the old position before removal so the new entity takes the same place.
        /// </summary>
        public void ReplaceEntity(MapEntity oldEntity, MapEntity newEntity) {
            newEntity.positionOnMap = oldEntity.positionOnMap;
            RemoveEntity(oldEntity, true);
            AddEntity(newEntity, true);
        }

        /// <summary>
        /// heightMap[i][j] holds the altitude of GetCell(i, j), the same indexing SetHeightMap
        /// reads back.
        /// </summary>
        public int[][] GetHeightMap() {
            int[][] heightMap = new int[size][];
            for (int i = 0; i < size; i++) {
                heightMap[i] = new int[size];
                for (int j = 0; j < size; j++) {
                    heightMap[i][j] = GetCell(i, j).Altitude;
                }
            }

            return heightMap;
        }

        /// <summary>
        /// Expects at least size by size entries; a shorter array throws IndexOutOfRangeException
        /// partway through, leaving earlier cells already changed.
        /// </summary>
        public void SetHeightMap(int[][] heightMap) {
            for (int i = 0; i < size; i++) {
                for (int j = 0; j < size; j++) {
                    GetCell(i, j).SetAltitudeWithoutCallinCellElements(heightMap[i][j]);
                }
            }
        }

        public bool IsValidPosition(Vector2I position) {
            return position.x >= 0 && position.y >= 0 && position.x < size && position.y < size;
        }

        /// <summary>
        /// Builds the grid from nothing: one Column object per i under Cells, each holding size
        /// cells from emptyCellPrefab at altitude 0, created in order so that GetCell's child
        /// indexes line up. The index is rebuilt at the end to match the new size.
        /// </summary>
        public void Init(int size) {
            this.size = size;
            for (int i = 0; i < size; i++) {
                GameObject column = new GameObject("Column " + i);
                column.transform.SetParent(Cells);
                for (int j = 0; j < size; j++) {
                    MapCell cell = Instantiate(emptyCellPrefab).GetComponent<MapCell>();
                    cell.name = "Cell " + i + ", " + j;
                    cell.transform.SetParent(column.transform, false);
                    cell.Init(i, j, 0);
                }
            }
            InitEntitiesByPos();
        }

        public T GetEntityComponentAtPos<T>(Vector2I pos, T excludeComponent = default(T)) where T : MonoBehaviour {
            return GetEntityComponentAtPos<T>(pos.x, pos.y, excludeComponent);
        }

        public T GetEntityComponentAtPos<T>(int x, int y, T excludeComponent = default(T)) where T : MonoBehaviour {
            return (T)GetEntityComponentAtPos(typeof(T), x, y, excludeComponent);
        }

        public object GetEntityComponentAtPos(Type type, Vector2I pos, object excludeComponent = null) {
            return GetEntityComponentAtPos(type, pos.x, pos.y, excludeComponent);
        }

        /// <summary>
        /// Scans the cell's index list in insertion order and returns the first component of the
        /// type found on an entity or its children that is not excludeComponent, compared by
        /// reference. Only the first match per entity is checked, so an entity whose first match is
        /// the excluded component is passed over entirely.
        /// </summary>
        public object GetEntityComponentAtPos(Type type, int x, int y, object excludeComponent = null) {
            List<MapEntity> list = EntitiesByPos[x][y];

            foreach (MapEntity entity in list) {
                object component = entity.GetComponentInChildren(type);
                if (component != null && component != excludeComponent) {
                    return component;
                }
            }

            return null;
        }

        public List<T> GetEntityComponentsAtPos<T>(Vector2I pos) {
            return GetEntityComponentsAtPos<T>(pos.x, pos.y);
        }

        /// <summary>
        /// Collects every matching component from every entity listed in the cell, once per index
        /// entry, so a duplicated entry yields its components twice.
        /// </summary>
        public List<T> GetEntityComponentsAtPos<T>(int x, int y) {
            List<T> result = new List<T>();
            List<MapEntity> list = EntitiesByPos[x][y];

            foreach (MapEntity entity in list) {
                T[] components = entity.GetComponentsInChildren<T>();
                foreach (T component in components) {
                    result.Add(component);
                }
            }

            return result;
        }

        public void RandomizeAnimationFrames() {
            // Only animators under Cells are reached.
            Animator[] animators = Cells.GetComponentsInChildren<Animator>();
            foreach (Animator animator in animators) {
                RandomizeAnimationFrame(animator);
            }
        }

        /// <summary>
        /// Replays the current state of layer 0 from a random normalized time in [0, 1]; layer -1
        /// lets Unity play the first layer holding that state hash.
        /// </summary>
        private void RandomizeAnimationFrame(Animator animator) {
            var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            animator.Play(stateInfo.fullPathHash, -1, UnityEngine.Random.Range(0f, 1f));
        }

        public int GetAltitude(Vector2I position) {
            return GetCell(position).Altitude;
        }

        /// <summary>
        /// Scans every CellElement under movingElementsTransform, so the cost grows with all moving
        /// elements, not just this entity's.
        /// </summary>
        public List<CellElement> GetMovingElementsFromEntity(MapEntity mapEntity) {
            List<CellElement> movingElements = new List<CellElement>();

            foreach (CellElement element in movingElementsTransform.GetComponentsInChildren<CellElement>()) {
                if (element.MapEntity == mapEntity) {
                    movingElements.Add(element);
                }
            }

            return movingElements;
        }

        #region Sea blocks borders

        /// <summary>
        /// The sea block grid is 12 by 12 blocks; the map sits at block offset (MAP_I, MAP_J) and
        /// covers size / SEA_BLOCK_SIZE blocks on each axis.
        /// </summary>
        private const int SEA_BLOCK_GRID_SIZE = 12;
        private const int MAP_I = 4;
        private const int MAP_J = 4;

        private const int MIN_ROW = 4; // 4 + 0
        private const int MAX_ROW = 18; // 4 + 12 + 2
        private const int MIN_COL = 5; // 4 + 0 + 1
        private const int MAX_COL = 17; // 4 + 12 + 1

        private const int SEA_BLOCK_SIZE = 16;

        /// <summary>
        /// Clears and recreates all sea block sprites, or does nothing when no container is set.
        /// Block (i, j) goes to x = (i - j) * 704, y = -(i + j) * 352, z = -(i + j) * 16, so (2, 3)
        /// lands at (-704, -1760, -80); blocks with i + j of 12 or more get a further -1000 on z.
        /// </summary>
        public void UpdateSeaBlocks() {
            if (seaBlocksContainer != null) {
                Utility.RemoveAllChildren(seaBlocksContainer);
                for (int i = 0; i < SEA_BLOCK_GRID_SIZE; i++) {
                    for (int j = 0; j < SEA_BLOCK_GRID_SIZE; j++) {
                        if (IsSeaBlockActive(i, j)) {
                            SpriteRenderer seaBlock = Instantiate(seaBlockPrefab, seaBlocksContainer);
                            seaBlock.transform.localPosition = new Vector3((i - j) * 704, (i + j) * -352, (i + j) * -16 + ((i + j >= SEA_BLOCK_GRID_SIZE) ? -1000 : 0));
                        }
                    }
                }
            }
        }

        private bool IsSeaBlockActive(int i, int j) {
            // row grows with i + j and col with i - j, offset by 11 so col is never negative;
            // block (4, 4) gives row 8 and col 11.
            int row = i + j;
            int col = (SEA_BLOCK_GRID_SIZE - 1) - j + i;

            // A block must lie inside the row and column window and outside the map's own blocks.
            // With size 64 the map covers blocks 4 to 7 on both axes, so (4, 4) is rejected, while
            // (3, 4), with row 7 and col 10, is kept.
            return row >= MIN_ROW && row < MAX_ROW && col >= MIN_COL && col < MAX_COL && (i < MAP_I || j < MAP_J || i >= MAP_I + size / SEA_BLOCK_SIZE || j >= MAP_J + size / SEA_BLOCK_SIZE);
        }

        #endregion
    }
}

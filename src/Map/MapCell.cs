/*
 * Represents one map grid cell with i/j coordinates and an altitude. MapUtility turns these into
 * its local position. Pointer events on the cell go to the ancestor LevelMap, which decides what
 * they mean. Changing Altitude through the property also notifies the MapEntity of every child
 * CellElement, and MapEntity passes that on to its renderers.
 */
using ExposeProperty;
using Jalmeria.Map;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Map {
    [DisallowMultipleComponent]
    public class MapCell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler {
        public const float CELL_WIDTH = 88f;
        public const float CELL_HEIGHT = 44f;
        /// <summary>
        /// MapEntity.SetFirstFloor lifts an entity by (firstFloor - 1) times this value, so floor 1
        /// sits at 0 and floor 3 at 132.
        /// </summary>
        public const float FLOOR_HEIGHT = 66f;
        private bool isHoldForInteraction;

        void Awake() {
        }

        void Start() {
        }

        [SerializeField]
        private int i;
        [SerializeField]
        private int j;
        [SerializeField]
        private int altitude;

        /// <summary>
        /// Until Init runs, the serialized coordinates keep whatever values they had, and the
        /// transform is not placed from them.
        /// </summary>
        public void Init(int i, int j, int altitude) {
            this.i = i;
            this.j = j;
            this.altitude = altitude;
            UpdatePosition();
        }

        public int I {
            get {
                return i;
            }
        }

        public int J {
            get {
                return j;
            }
        }

        public int Altitude {
            get {
                return altitude;
            }
            // Moves the cell first, then notifies entities. GetComponentsInChildren skips inactive
            // children by default, so elements on inactive objects are not told.
            set {
                altitude = value;
                UpdatePosition();
                CellElement[] cellElements = GetComponentsInChildren<CellElement>();
                foreach (CellElement cell in cellElements) {
                    cell.MapEntity.CellAltitudeChanged(this);
                }
            }
        }

        /// <summary>
        /// Moves the cell like the Altitude setter but does not notify child entities, so their
        /// renderers keep their previous altitude handling.
        /// </summary>
        public void SetAltitudeWithoutCallinCellElements(int altitude) {
            this.altitude = altitude;
            UpdatePosition();
        }

        public bool IsHoldForInteraction {
            get {
                return isHoldForInteraction;
            }
            set {
                isHoldForInteraction = value;
            }
        }

        /// <summary>
        /// Sets a local position, so the result is relative to the cell's parent transform.
        /// </summary>
        public void UpdatePosition() {
            transform.localPosition = MapUtility.CellPositionToTransformPosition(i, j, altitude);
        }

        public int GetCellLineIndex() {
            return MapUtility.GetCellLineIndex(i, j);
        }

        public CellElement[] ListElements() {
            return GetComponentsInChildren<CellElement>();
        }

        /// <summary>
        /// Linear scan over current child elements. Returns the first element whose MapEntity
        /// matches, or null if there is none.
        /// </summary>
        public CellElement GetElementFromEntity(MapEntity mapEntity) {
            CellElement[] elements = ListElements();
            foreach (CellElement element in elements) {
                if (element.MapEntity == mapEntity) {
                    return element;
                }
            }
            return null;
        }

        private LevelMap levelMap;
        /// <summary>
        /// Looks up the ancestor LevelMap on first use and caches it. Unity's null check makes it
        /// look again if the cached map is destroyed.
        /// </summary>
        private LevelMap LevelMap {
            get {
                if (levelMap == null) {
                    levelMap = GetComponentInParent<LevelMap>();
                }
                return levelMap;
            }
        }

        /// <summary>
        /// Each pointer callback forwards this cell, plus the mouse button or drag delta, to the
        /// LevelMap.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) {
            LevelMap.MouseDownOnCell(this, eventData.button);
        }

        public void OnPointerUp(PointerEventData eventData) {
            LevelMap.MouseUpOnCell(this, eventData.button);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            LevelMap.MouseEnterCell(this);
        }

        public void OnPointerExit(PointerEventData eventData) {
            LevelMap.MouseExitCell(this);
        }

        public void OnDrag(PointerEventData eventData) {
            LevelMap.MouseDragOnCell(this, eventData.delta);
        }

        /// <summary>
        /// Packs the grid coordinates as (I, J).
        /// </summary>
        public Vector2I Position => new Vector2I(I, J);
    }
}

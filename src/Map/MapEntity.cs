/*
 * Represents a placed map object: its saved grid position, parent entity and first floor, with a
 * physics model giving its footprint. It can be shown or hidden with or without a fade. Each
 * change goes through the ancestor LevelMap, which adds or removes the entity, while the
 * MapEntityRenderer runs the fade. Cell altitude changes reach it from MapCell and are relayed to
 * its renderers.
 */
using Jalmeria.Map.Physics;
using System;
using ExposeProperty;
using UnityEngine;
using Jalmeria.Attribute;

namespace Jalmeria.Map {
    [Serializable]
    [DisallowMultipleComponent]
    public class MapEntity : ExposableMonobehaviour {
        private bool markedForDestroy = false;
        [FieldToSave] public MapEntity parentEntity;
        [FieldToSave] public Vector2I positionOnMap;
        public PhysicsModel physicsModel = null;
        [FieldToSave] public int firstFloor;
        public bool ghost;
        private bool addedToMap;

        public bool AddedToMap {
            get {
                return addedToMap;
            }
            set {
                addedToMap = value;
            }
        }

        public void SetFirstFloor(int firstFloor) {
            this.firstFloor = firstFloor;
            // Places the entity vertically within its cell: floor 1 sits at y 0, and floor 2 at
            // 66.
            transform.localPosition = new Vector3(0, (firstFloor - 1) * MapCell.FLOOR_HEIGHT, 0);
        }

        /// <summary>
        /// Called by the MapCell.Altitude setter. Forwards the change to every MapEntityRenderer on
        /// this object or its children.
        /// </summary>
        public void CellAltitudeChanged(MapCell cell) {
            Renderer.MapEntityRenderer[] renderers = GetComponentsInChildren<Renderer.MapEntityRenderer>();
            foreach (Renderer.MapEntityRenderer renderer in renderers) {
                renderer.CellAltitudeChanged(cell);
            }
        }

        public void SetActive(bool active) {
            SetActive(active, true);
        }

        public void SetActiveWithoutFade(bool active) {
            SetActive(active, false);
        }

        /// <summary>
        /// Does nothing when activeSelf already matches. On activation, the object is switched on
        /// before it is re-added to the map. Without a fade, onFadeInCompleted is invoked directly,
        /// so listeners fire either way. With a fade, deactivation is left to the renderer;
        /// otherwise the entity is removed from the map at once.
        /// </summary>
        public void SetActive(bool active, bool fade) {
            if(gameObject.activeSelf != active) {
                LevelMap levelMap = GetComponentInParent<LevelMap>();
                Renderer.MapEntityRenderer renderer = GetComponent<Renderer.MapEntityRenderer>();
                if (active) {
                    gameObject.SetActive(true);
                    levelMap.AddEntity(this, false, true);
                    if(fade && renderer != null) {
                        renderer.FadeIn(Renderer.MapEntityRenderer.DEFAULT_FADE_DURATION);
                    } else if (renderer != null) {
                        renderer.onFadeInCompleted.Invoke();
                    }
                } else {
                    if (fade && renderer != null) {
                        renderer.FadeOutThenDeactivate(Renderer.MapEntityRenderer.DEFAULT_FADE_DURATION);
                    } else {
                        levelMap.RemoveEntity(this, false);
                    }
                }
            }
        }

        public bool MarkedForDestroy {
            get {
                return markedForDestroy;
            }
            set {
                markedForDestroy = value;
            }
        }
        /// <summary>
        /// Uses integer division: position (4,6) with width 3 and height 2 gives (5,7). It needs
        /// physicsModel to be set.
        /// </summary>
        public Vector2I CenterPos => new Vector2I(positionOnMap.x + physicsModel.Width / 2, positionOnMap.y + physicsModel.Height / 2);
        /// <summary>
        /// Overridable hook that receives the LevelMap; empty by default.
        /// </summary>
        public virtual void OnInit(LevelMap levelMap) { }
    }
}

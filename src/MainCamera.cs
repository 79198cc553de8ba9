using System;
using DG.Tweening;
using Jalmeria.Audio;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Save;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// The map camera: moves with the map keys, zooms with the mouse wheel, follows a map entity or
    /// a position, darkens at night, and stays inside CameraLimits. The zoom level is the
    /// orthographic size, so a higher level shows more of the map.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class MainCamera : MonoBehaviour
    {
        private static MainCamera instance;
        public static MainCamera Instance { get { return instance; } }

        public float minZoomLevel = 200;
        public float maxZoomLevel = 1200;
        /// <summary>
        /// Factor applied to the zoom goal per wheel step.
        /// </summary>
        public float zoomFactor = 1.25f;
        /// <summary>
        /// How fast the zoom and the smooth follow close the gap to their goal (per second).
        /// </summary>
        public float smoothing = 5;
        /// <summary>
        /// Keyboard speed in screen heights per second.
        /// </summary>
        public float moveSpeed = 1;
        public SpriteRenderer nightFilter;
        public float nightAlpha = 0.5f;
        public float nightFadeDuration = 1;

        public float currentZoomLevelGoal;
        public bool smoothMapEntityFollowing;
        /// <summary>
        /// When set, followed instead of FollowedMapEntity.
        /// </summary>
        public Vector2? followedPosition;

        public Action onZoom;
        public Action onMapManuallyMoved;

        private Camera cam;

        public MapEntity FollowedMapEntity { get; set; }

        public bool SmoothMapEntityFollowing
        {
            get { return smoothMapEntityFollowing; }
            set { smoothMapEntityFollowing = value; }
        }

        private void Awake()
        {
            instance = this;
            cam = GetComponent<Camera>();
            currentZoomLevelGoal = Mathf.Clamp(cam.orthographicSize, minZoomLevel, maxZoomLevel);
        }

        /// <summary>
        /// The entity's own object stays at the map's origin: the first sprite of its middle cell
        /// element stands where it shows (a moving entity's sprites carry its cell's position).
        /// </summary>
        public static Transform GetEntityTransform(MapEntity mapEntity)
        {
            MapEntityRenderer renderer = mapEntity.GetComponent<MapEntityRenderer>();
            CellElement[][] elements = renderer == null ? null : renderer.GetCellElements(Village.Village.Instance.levelMap);
            if (elements == null)
            {
                return mapEntity.transform;
            }
            Transform element = elements[(elements.Length - 1) / 2][(elements[0].Length - 1) / 2].transform;
            return element.childCount > 0 ? element.GetChild(0) : element;
        }

        public void Center(Transform target)
        {
            Center(target.position, 0);
        }

        /// <summary>
        /// Keeps the camera depth; a zero duration jumps at once.
        /// </summary>
        public void Center(Vector3 position, float duration)
        {
            if (duration <= 0)
            {
                transform.position = new Vector3(position.x, position.y, transform.position.z);
                ClampToLimits();
            }
            else
            {
                transform.DOMoveX(position.x, duration);
                transform.DOMoveY(position.y, duration);
            }
        }

        public void StopFollowingMapEntity()
        {
            FollowedMapEntity = null;
            followedPosition = null;
        }

        public void StartNight()
        {
            if (nightFilter != null && !GlobalControl.Instance.noNight)
            {
                nightFilter.DOFade(nightAlpha, nightFadeDuration);
            }
        }

        public void StartDay()
        {
            if (nightFilter != null)
            {
                nightFilter.DOFade(0, nightFadeDuration);
            }
        }

        private void Update()
        {
            float step = Mathf.Min(1, smoothing * Time.deltaTime);
            bool inputAllowed = InteractionManager.Instance != null && InteractionManager.Instance.MapInteractionPermitted
                && InteractionManager.Instance.EnabledInteractionBlockerCount == 0;

            // Ctrl + wheel goes to the villager selection, and scroll views keep their own wheel.
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (inputAllowed && wheel != 0 && !Input.GetKey(KeyCode.LeftControl)
                && !Village.Village.Instance.mapInteractionManager.mouseOverScrollView)
            {
                float goal = Mathf.Clamp(wheel > 0 ? currentZoomLevelGoal / zoomFactor : currentZoomLevelGoal * zoomFactor, minZoomLevel, maxZoomLevel);
                if (goal != currentZoomLevelGoal)
                {
                    currentZoomLevelGoal = goal;
                    AudioManager.Instance.OnZoom();
                    if (onZoom != null)
                        onZoom();
                }
            }
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, currentZoomLevelGoal, step);

            Vector2? target = followedPosition;
            if (target == null && FollowedMapEntity != null)
            {
                target = GetEntityTransform(FollowedMapEntity).position;
            }
            if (target != null)
            {
                Vector3 position = new Vector3(target.Value.x, target.Value.y, transform.position.z);
                transform.position = smoothMapEntityFollowing ? Vector3.Lerp(transform.position, position, step) : position;
            }
            else if (inputAllowed)
            {
                Vector3 direction = Vector3.zero;
                if (RebindableInput.GetKey("MapUp"))
                    direction.y += 1;
                if (RebindableInput.GetKey("MapDown"))
                    direction.y -= 1;
                if (RebindableInput.GetKey("MapLeft"))
                    direction.x -= 1;
                if (RebindableInput.GetKey("MapRight"))
                    direction.x += 1;
                if (direction != Vector3.zero)
                {
                    transform.position += direction * (2 * cam.orthographicSize * moveSpeed * Time.deltaTime);
                    if (onMapManuallyMoved != null)
                        onMapManuallyMoved();
                }
            }
            ClampToLimits();
        }

        private void ClampToLimits()
        {
            CameraLimits limits = CameraLimits.Instance;
            if (limits != null)
            {
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, limits.X0, limits.X1),
                    Mathf.Clamp(transform.position.y, limits.Y0, limits.Y1), transform.position.z);
            }
        }
    }
}

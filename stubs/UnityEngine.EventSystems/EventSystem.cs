// Stand-in for Unity's UIBehaviour, EventSystem, BaseRaycaster and Physics2DRaycaster (UnityEngine.EventSystems): the current event system, selection and raycasts.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// The scene's event system: becomes current when enabled, holds the selected object and asks the raycasters.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        /// <summary>
        /// The hits of every enabled raycaster, the UI ones first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<BaseRaycaster> raycasters = new List<BaseRaycaster>(BaseRaycaster.active);
            raycasters.Sort((a, b) => (a is Physics2DRaycaster).CompareTo(b is Physics2DRaycaster));
            foreach (BaseRaycaster raycaster in raycasters)
            {
                raycaster.Raycast(eventData, raycastResults);
            }
        }

        /// <summary>
        /// Whether the mouse is over a UI object that takes raycasts.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            List<RaycastResult> results = new List<RaycastResult>();
            PointerEventData eventData = new PointerEventData(this) { position = Input.mousePosition };
            foreach (BaseRaycaster raycaster in BaseRaycaster.active.ToArray())
            {
                if (!(raycaster is Physics2DRaycaster))
                {
                    raycaster.Raycast(eventData, results);
                }
            }
            return results.Count > 0;
        }
    }

    /// <summary>
    /// Finds the objects under a pointer; enabled raycasters are listed for the event system.
    /// </summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> active = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected virtual void OnEnable()
        {
            active.Add(this);
        }

        protected virtual void OnDisable()
        {
            active.Remove(this);
        }
    }

    /// <summary>
    /// Hits the enabled 2D colliders under the pointer, seen through the camera on its object (else the main camera).
    /// </summary>
    public class Physics2DRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera camera = GetComponent<Camera>() ?? Camera.main;
            if (camera == null)
            {
                return;
            }
            Vector2 point = camera.ScreenToWorldPoint(eventData.position);
            foreach (Collider2D collider in FindObjectsOfType<Collider2D>())
            {
                if (collider.isActiveAndEnabled && collider.OverlapPoint(point))
                {
                    resultAppendList.Add(new RaycastResult { gameObject = collider.gameObject, module = this });
                }
            }
        }
    }
}

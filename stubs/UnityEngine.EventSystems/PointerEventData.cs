// Stand-in for Unity's BaseEventData, PointerEventData and RaycastResult (UnityEngine.EventSystems): plain holders of a pointer event.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Event data tied to an event system.
    /// </summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>
    /// A pointer event: which button, where, how far it moved and which objects it concerns.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Mouse buttons.
        /// </summary>
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button;
        public Vector2 position;
        public Vector2 delta;
        public int clickCount;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary>
    /// One object hit by a raycaster.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
    }
}

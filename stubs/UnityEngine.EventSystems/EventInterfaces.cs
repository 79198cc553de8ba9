// Stand-in for Unity's pointer handler interfaces (UnityEngine.EventSystems): components implement them to receive pointer events.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Marks a component that receives event system calls.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>
    /// Receives a click (press and release on the same object).
    /// </summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the pointer entering the object.
    /// </summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the pointer leaving the object.
    /// </summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>
    /// Receives a button press on the object.
    /// </summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the release of a button pressed on the object.
    /// </summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the start of a drag.
    /// </summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Receives each pointer move while dragging.
    /// </summary>
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the end of a drag.
    /// </summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Receives a dragged object released over this one.
    /// </summary>
    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}

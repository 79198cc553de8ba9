/*
 * Tracks whether the pointer is over a scroll view by setting the map interaction manager's
 * mouseOverScrollView flag on pointer enter and clearing it on exit.
 */
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class JalmeriaScrollView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        Village.Instance.mapInteractionManager.mouseOverScrollView = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetMouseExitScrollView();
    }

    /// <summary>
    /// Static, so the flag can be cleared without an instance or a pointer exit event.
    /// </summary>
    public static void SetMouseExitScrollView()
    {
        Village.Instance.mapInteractionManager.mouseOverScrollView = false;
    }
}

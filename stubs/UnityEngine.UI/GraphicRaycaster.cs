// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI) and ICanvasRaycastFilter (UnityEngine): hits on the UI graphics under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Lets a component refuse UI raycasts at some points of its graphic.
    /// </summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Hits the active raycast-target Graphics below it whose rectangle (in screen pixels) holds the point and whose
    /// enabled filters accept it; the last drawn (topmost) first.
    /// </summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic graphic = graphics[i];
                RectTransform rectTransform = graphic.rectTransform;
                if (!graphic.enabled || !graphic.raycastTarget || rectTransform == null)
                {
                    continue;
                }
                Rect rect = rectTransform.rect;
                Vector2 point = eventData.position - (Vector2)rectTransform.position;
                bool hit = point.x >= rect.xMin && point.x <= rect.xMax && point.y >= rect.yMin && point.y <= rect.yMax;
                foreach (ICanvasRaycastFilter filter in graphic.GetComponents<ICanvasRaycastFilter>())
                {
                    hit = hit && (filter is Behaviour behaviour && !behaviour.enabled || filter.IsRaycastLocationValid(eventData.position, null));
                }
                if (hit)
                {
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this });
                }
            }
        }
    }
}

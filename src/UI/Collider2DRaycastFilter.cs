/*
 * Limits UI raycast hits on a rectangle to the shape of an attached 2D collider. A screen point
 * counts only if it maps onto the rectangle's plane and that world point lies inside the collider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    [RequireComponent(typeof(RectTransform), typeof(Collider2D))]
    public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
    {
        private Collider2D myCollider;
        private RectTransform rectTransform;

        void Awake()
        {
            myCollider = GetComponent<Collider2D>();
            rectTransform = GetComponent<RectTransform>();
        }

        public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
        {
            Vector3 worldPos = Vector3.zero;
            // This is false when the screen point can't be projected onto the rect's plane. In
            // that case the collider is never tested.
            bool valid = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPos);
            if (valid)
                valid = myCollider.OverlapPoint(worldPos);
            return valid;
        }
    }
}

// Stand-in for Unity's LayoutElement, GridLayoutGroup, LayoutRebuilder, CanvasScaler, ScrollRect and Mask (UnityEngine.UI): holders of layout settings, no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The preferred size a layout group gives this element (-1 for none).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
    }

    /// <summary>
    /// Places its children in a grid of cells.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public int constraintCount = 2;
    }

    /// <summary>
    /// Layout rebuilds; with no layout computed, there is nothing to do.
    /// </summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    /// <summary>
    /// Scales a canvas by scaleFactor.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor = 1f;
    }

    /// <summary>
    /// A scrolled view of its content; the normalized positions go from 0 (bottom, left) to 1 (top, right).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition = new Vector2(0f, 1f);

        public float horizontalNormalizedPosition
        {
            get => normalizedPosition.x;
            set => normalizedPosition = new Vector2(value, normalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set => normalizedPosition = new Vector2(normalizedPosition.x, value);
        }
    }

    /// <summary>
    /// Clips its children to its rectangle.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }
}

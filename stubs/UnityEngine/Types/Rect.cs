// Stand-in for Unity's Rect (UnityEngine): an axis-aligned rectangle of position and size.
using System;

namespace UnityEngine
{
    /// <summary>Rectangle from (x, y) with width and height.</summary>
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);

        /// <summary>Left edge; setting it keeps the right edge.</summary>
        public float xMin
        {
            get => x;
            set
            {
                width += x - value;
                x = value;
            }
        }

        /// <summary>Right edge; setting it keeps the left edge.</summary>
        public float xMax
        {
            get => x + width;
            set => width = value - x;
        }

        /// <summary>Bottom edge; setting it keeps the top edge.</summary>
        public float yMin
        {
            get => y;
            set
            {
                height += y - value;
                y = value;
            }
        }

        /// <summary>Top edge; setting it keeps the bottom edge.</summary>
        public float yMax
        {
            get => y + height;
            set => height = value - y;
        }

        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }
}

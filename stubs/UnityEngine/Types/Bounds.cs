// Stand-in for Unity's Bounds (UnityEngine): an axis-aligned box of centre and size.
using System;

namespace UnityEngine
{
    /// <summary>Axis-aligned box given by its centre and size.</summary>
    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size / 2f;
        public Vector3 max => center + size / 2f;

        public override string ToString() => $"Center: {center}, Size: {size}";
    }
}

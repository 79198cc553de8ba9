// Stand-in for Unity's Collider2D and PolygonCollider2D (UnityEngine): shapes placed at their transform, for point and overlap tests.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>2D collision shape; the base shape is a point at the transform plus offset.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The world box around the shape.</summary>
        public virtual Bounds bounds => new Bounds((Vector2)transform.position + offset, Vector3.zero);

        /// <summary>Whether the world point lies inside the shape.</summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    /// <summary>Polygon collider: local points, moved by the transform position and offset (no rotation or scale).</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        public override Bounds bounds
        {
            get
            {
                if (points.Length == 0)
                    return base.bounds;
                Vector2 origin = (Vector2)transform.position + offset;
                Vector2 min = points[0];
                Vector2 max = points[0];
                foreach (Vector2 p in points)
                {
                    min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                    max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
                }
                return new Bounds(origin + (min + max) / 2f, max - min);
            }
        }

        /// <summary>Even-odd test of the point against the polygon.</summary>
        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 p = point - ((Vector2)transform.position + offset);
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>2D physics queries over the colliders in the scene.</summary>
    public static class Physics2D
    {
        /// <summary>The enabled colliders whose transform position is within radius of point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && Vector2.Distance(collider.transform.position, point) <= radius)
                    result.Add(collider);
            }
            return result.ToArray();
        }
    }
}

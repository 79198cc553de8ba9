/*
 * Draws a scene-view gizmo grid in the configured color. It is made of two families of crossing
 * diagonal lines with slopes of plus and minus one half, spaced half a size apart vertically.
 */
using UnityEngine;

namespace Jalmeria.Map {
    [DisallowMultipleComponent]
    public class Grid : MonoBehaviour {
        public float size = 0.88f;
        public Color color = Color.white;

        void OnDrawGizmos() {
            Gizmos.color = color;
            // The first line starts a quarter size above -100*size. With size 0.88, y runs from
            // -87.78 in steps of 0.44, which gives about 400 lines per direction.
            for (float y = -100 * size + size / 4; y < 100 * size; y += size / 2) {
                Gizmos.DrawLine(new Vector3(-100 * size, y - (50 * size), 0), new Vector3(100 * size, y + (50 * size), 0));
                Gizmos.DrawLine(new Vector3(-100 * size, y + (50 * size), 0), new Vector3(100 * size, y - (50 * size), 0));
            }
        }
    }
}

/*
 * Per-skin marker holding a z-index offset and an optional material.
 */
using UnityEngine;

namespace Jalmeria.Map.Graphics {
    public class SimpleRendererGraphicsSpecialSprite : MonoBehaviour {
        public float zIndexDelta = 0f;
        public Material specialMaterial = null;
    }
}

/*
 * Picks a skin, one child object of this transform, by index, and looks up that skin's z-index
 * offset. Any index past the last child falls back to the first child.
 */
using UnityEngine;

namespace Jalmeria.Map.Graphics {
    public class SimpleRendererGraphics : MonoBehaviour {
        public int SkinCount {
            get {
                return transform.childCount;
            }
        }
        public GameObject GetSkin(int index) {
            return transform.GetChild(ValidSpriteIndex(index)).gameObject;
        }

        /// <summary>
        /// An index at or past SkinCount maps to 0. With 3 children, index 5 gives child 0 and
        /// index 2 stays 2.
        /// </summary>
        private int ValidSpriteIndex(int spriteIndex) {
            return spriteIndex >= SkinCount ? 0 : spriteIndex;
        }

        /// <summary>
        /// Returns zIndexDelta from a SimpleRendererGraphicsSpecialSprite on the chosen child, or 0
        /// when the child has none.
        /// </summary>
        public float GetZIndex(int spriteIndex) {
            var specialSprite = transform.GetChild(ValidSpriteIndex(spriteIndex)).GetComponent<SimpleRendererGraphicsSpecialSprite>();
            if (specialSprite != null) {
                return specialSprite.zIndexDelta;
            }
            return 0;
        }
    }
}

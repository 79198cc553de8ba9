/*
 * Makes a UI image catch clicks only where its sprite texture is opaque enough. The click point is
 * mapped into the rectangle, turned into a 0–1 fraction of its size, and used to sample the
 * texture's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class AlphaRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
    {
        public float minBlockingAlpha;
        /// <summary>
        /// Cached in Awake, because the raycast check can run for every pointer event.
        /// </summary>
        private RectTransform rectTransform;
        private Image image;

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            image = GetComponent<Image>();
        }

        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPoint);
            // Offsets are measured from the rectangle's bottom-left corner and divided by its
            // size; a click at the centre gives (0.5, 0.5).
            Vector2 rectOffset = localPoint - rectTransform.rect.min;
            rectOffset.x /= rectTransform.rect.width;
            rectOffset.y /= rectTransform.rect.height;
            Texture2D texture = image.sprite.texture;
            // For a 512×512 texture, (0.5, 0.5) samples pixel (256, 256); the click counts only if
            // that pixel's alpha is above minBlockingAlpha.
            return texture.GetPixel((int)(rectOffset.x * texture.width), (int)(rectOffset.y * texture.height)).a > minBlockingAlpha;
        }
    }
}

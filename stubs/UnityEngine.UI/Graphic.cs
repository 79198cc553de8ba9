// Stand-in for Unity's Graphic, MaskableGraphic, Image and Text (UnityEngine.UI): UI visuals that hold their values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI visual on a RectTransform: a color, a material and whether it takes raycasts.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;

        public RectTransform rectTransform => transform as RectTransform;
    }

    /// <summary>
    /// A Graphic that a Mask can clip.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Shows a sprite, possibly partly filled.
    /// </summary>
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        private float fill = 1f;

        /// <summary>
        /// Kept within 0..1.
        /// </summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }

    /// <summary>
    /// Shows a string.
    /// </summary>
    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}

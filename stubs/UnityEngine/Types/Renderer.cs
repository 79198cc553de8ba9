// Stand-in for Unity's Renderer and SpriteRenderer (UnityEngine): components that hold what would be drawn.
namespace UnityEngine
{
    /// <summary>Base of the drawing components: holds visibility, material and sort order.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    /// <summary>Holds the sprite, tint and flip of a 2D image.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }
}

// Stand-in for Unity's Material (UnityEngine): a renderer's material, held by reference only.
namespace UnityEngine
{
    /// <summary>Rendering material; nothing is drawn, renderers only hold it.</summary>
    public class Material : Object
    {
    }
}

// Stand-in for Unity's Gizmos (UnityEngine): editor debug drawing, which draws nothing here.
namespace UnityEngine
{
    /// <summary>Editor debug drawing; calls are accepted and ignored.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

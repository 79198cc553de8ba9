// Stand-in for Unity's Cursor and CursorMode (UnityEngine): the mouse cursor image, held only.
namespace UnityEngine
{
    /// <summary>How the cursor image is drawn.</summary>
    public enum CursorMode
    {
        Auto,
        ForceSoftware,
    }

    /// <summary>The mouse cursor: holds the image set last (null for the system arrow).</summary>
    public static class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}

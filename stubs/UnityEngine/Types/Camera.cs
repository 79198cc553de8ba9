// Stand-in for Unity's Camera (UnityEngine): an orthographic view whose screen/world mapping is a plain affine map.
namespace UnityEngine
{
    /// <summary>Orthographic camera centred on its transform; the screen shows 2 * orthographicSize world units in height.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled)
                        continue;
                    if (camera.CompareTag("MainCamera"))
                        return camera;
                    if (first == null)
                        first = camera;
                }
                return first;
            }
        }

        private float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>Screen pixels (origin bottom-left) to world; z is kept as given.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                center.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                center.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                position.z);
        }

        /// <summary>World to screen pixels (origin bottom-left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                Screen.width / 2f + (position.x - center.x) / UnitsPerPixel,
                Screen.height / 2f + (position.y - center.y) / UnitsPerPixel,
                position.z - center.z);
        }
    }
}

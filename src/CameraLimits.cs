/*
 * Defines a rectangle of width by height units centred on the object's position, gives its edges
 * as integer bounds, and draws it as a green outline in the editor while the object is selected.
 * The last instance to run Awake becomes the static Instance.
 */
using UnityEngine;

namespace Jalmeria
{
    public class CameraLimits : MonoBehaviour
    {
        static CameraLimits instance;
        public static CameraLimits Instance { get { return instance; } }

        public int width;
        public int height;

        void Awake()
        {
            instance = this;
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(new Vector3(X0, Y0), new Vector3(X1, Y0));
            Gizmos.DrawLine(new Vector3(X1, Y0), new Vector3(X1, Y1));
            Gizmos.DrawLine(new Vector3(X1, Y1), new Vector3(X0, Y1));
            Gizmos.DrawLine(new Vector3(X0, Y1), new Vector3(X0, Y0));
        }

        /// <summary>
        /// The position is truncated first and the size is halved with integer division. For
        /// example, x 10.7 with width 5 gives X0 = 10 - 2 = 8 and X1 = 10 + 2 = 12.
        /// </summary>
        public int X0 { get { return (int)transform.position.x - width / 2; } }
        public int Y0 { get { return (int)transform.position.y - height / 2; } }
        public int X1 { get { return (int)transform.position.x + width / 2; } }
        public int Y1 { get { return (int)transform.position.y + height / 2; } }
    }
}

/*
 * Shows the given cursor texture while the mouse is over this object's collider and restores the
 * default cursor when the mouse leaves, with the hotspot at the top-left corner.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI
{
    public class ChangeCursorOnHover : MonoBehaviour
    {
        public Texture2D cursor;

        void OnMouseOver()
        {
            Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
        }

        private void OnMouseExit()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
}

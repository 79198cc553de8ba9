using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Map
{
    /// <summary>
    /// This component is useful to on can forward the pointer events occuring on a map element to the cell it belongs to.
    /// </summary>
    [DisallowMultipleComponent]
    public class SelectableMapSprite : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
    {
        /// <summary>
        /// Found lazily from the parents on first use and then cached.
        /// </summary>
        MapCell cell;

        MapCell Cell
        {
            get
            {
                if (cell == null)
                {
                    cell = GetComponentInParent<MapCell>();
                }
                return cell;
            }
        }

        /// <summary>
        /// Every handler passes the event straight to the owning cell, so a sprite inside a cell
        /// reacts exactly as the cell does.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Cell.OnPointerDown(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Cell.OnPointerUp(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Cell.OnPointerEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Cell.OnPointerExit(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Cell.OnDrag(eventData);
        }
    }
}

/*
 * Tracks the object being dragged and makes the copy that is dragged. ManageOnBeginDrag clones a
 * UI object onto a dedicated layer, and ManageOnBeginDragForUIOnMap clones a map object under the
 * on-map UI root. Each clone replaces currentlyDraggedObject and is returned to the caller. Drop
 * targets read that field, directly or through GetDraggedComponent, to learn what is over them.
 * This class sets the field but never clears it or destroys the clone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class DragAndDropManager : MonoBehaviour
    {
        private static DragAndDropManager instance;
        public Transform draggedObjectsLayer;

        /// <summary>
        /// Public so drop targets such as dwelling slots can inspect it during pointer enter and
        /// exit.
        /// </summary>
        public GameObject currentlyDraggedObject;
 
        public static DragAndDropManager Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            instance = this;
        }

        public T GetDraggedComponent<T>() where T : MonoBehaviour
        {
            // Returns null when nothing is being dragged, so callers need only one null check.
            if (currentlyDraggedObject == null)
                return null;
            return currentlyDraggedObject.GetComponent<T>();
        }

        public GameObject ManageOnBeginDrag(GameObject gameObject)
        {
            // Passing true for worldPositionStays keeps the clone at its source's position after
            // it is parented to the drag layer.
            GameObject draggedObject = Instantiate(gameObject, draggedObjectsLayer, true);
            //Remove tooltip and such
            ToolTipDisplayer[] draggedObjectTooltips = draggedObject.GetComponentsInChildren<ToolTipDisplayer>();
            foreach (ToolTipDisplayer draggedObjectTooltip in draggedObjectTooltips) {
                Destroy(draggedObjectTooltip);
            }
            //Don't capture dragging from original component
            Graphic[] draggedObjectGraphics = draggedObject.GetComponentsInChildren<Graphic>();
            foreach (Graphic draggedObjectGraphic in draggedObjectGraphics) {
                // With raycasts off, the copy under the pointer lets enter and exit events reach
                // the targets beneath it.
                draggedObjectGraphic.raycastTarget = false;
            }

            currentlyDraggedObject = draggedObject;

            return draggedObject;
        }

        public GameObject ManageOnBeginDragForUIOnMap(GameObject gameObject)
        {
            // Also keeps world position, this time under the on-map UI root.
            GameObject draggedObject = Instantiate(gameObject, MapUI.UIOnMapManager.Instance.transform, true);
            Collider2D[] draggedObjectColliders = draggedObject.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D draggedObjectCollider in draggedObjectColliders) {
                // Removing the colliders keeps the copy from receiving collider-based mouse or
                // physics hits meant for the objects beneath it.
                Destroy(draggedObjectCollider);
            }
            SpriteRenderer[] draggedObjectSpriteRenderers = draggedObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer draggedObjectSpriteRenderer in draggedObjectSpriteRenderers) {
                // Raises every renderer of the copy so it draws above its source. For example,
                // sorting order 3 becomes 13.
                draggedObjectSpriteRenderer.sortingOrder += 10;
            }

            currentlyDraggedObject = draggedObject;

            return draggedObject;
        }
    }
}

/*
 * Adds drag-and-drop to an item slot. Starting a drag clones the frame under the tooltip layer as
 * a visual copy that follows the pointer. It also records this frame as the manager's currently
 * dragged object, which stops every frame from reacting to hover until the copy is destroyed. A
 * drop target calls ItemDropped on the source to hand it the exchanged item, and the source
 * forwards this to its ItemDroppedListeners. The copy is removed through the static
 * DestroyDraggedCopy, by the target or by OnEndDrag.
 */
using Jalmeria.Item;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class DraggableItemFrame : BasicItemFrame, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        public Sprite defaultBackground;
        public Sprite hoveredBackground;
        /// <summary>
        /// Delegate listeners notified by ItemDropped. With none registered, ItemDropped does
        /// nothing.
        /// </summary>
        public OnItemDropped ItemDroppedListeners;
        public bool allowDrag;

        private DraggableItemFrame draggedCopy;
        /// <summary>
        /// Written by SetDropAccepted when a drop target takes the item, and reset at the start of
        /// each drag.
        /// </summary>
        private bool dropAccepted;
        /// <summary>
        /// Offset from the frame's position to where the pointer went down, captured in
        /// OnPointerDown.
        /// </summary>
        private Vector2 dragPosDelta;

        public DraggableItemFrame DraggedCopy
        {
            get
            {
                return this.draggedCopy;
            }
        }

        protected virtual bool CanBeginDrag()
        {
            return true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (CanDrag())
            {
                this.dropAccepted = false;
                // worldPositionStays is true, so the copy starts exactly over the source while
                // being parented to the tooltip layer.
                this.draggedCopy = Instantiate(this, ToolTipLayer.Instance.transform, true);
                // Tooltip displayers are removed from the copy so it shows no tooltips while
                // dragged.
                var tooltips = draggedCopy.GetComponentsInChildren<ToolTipDisplayer>();

                foreach (var tooltip in tooltips)
                {
                    Destroy(tooltip);
                }
                // Raycasts are turned off on the copy so pointer events pass through it. The drop
                // target underneath then gets OnDrop.
                var graphics = draggedCopy.GetComponentsInChildren<Graphic>();

                foreach (var graphic in graphics)
                {
                    graphic.raycastTarget = false;
                }

                // While this is set, ReactToPointerEnter returns false for every frame, so
                // backgrounds stop changing on hover during the drag.
                DragAndDropManager.Instance.currentlyDraggedObject = this.gameObject;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (CanDrag())
            {
                // Subtracting the grab offset keeps the copy where it was grabbed. With the
                // pointer down at (100,50) on a frame at (90,40), the delta is (10,10), so a
                // pointer at (200,150) puts the copy at (190,140).
                this.draggedCopy.transform.position = eventData.position - this.dragPosDelta;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            DestroyDraggedCopy(this);
        }

        /// <summary>
        /// Static so a drop target can remove the source's copy. Only when a copy existed are the
        /// dragged object cleared and the source's background, left hovered during the drag, reset.
        /// </summary>
        public static void DestroyDraggedCopy(DraggableItemFrame source)
        {
            if (source.DraggedCopy != null)
            {
                Destroy(source.DraggedCopy.gameObject);
                DragAndDropManager.Instance.currentlyDraggedObject = null;
                source.backgroundImage.sprite = source.defaultBackground;
            }
        }

        /// <summary>
        /// Called by the drop target with the item it held before the drop, which may be null.
        /// Listeners get this frame's current instance, that item and this frame.
        /// </summary>
        public virtual void ItemDropped(ItemInstance exchangedWithItemInstance)
        {
            if (ItemDroppedListeners != null)
            {
                ItemDroppedListeners(ItemInstance, exchangedWithItemInstance, this);
            }
        }

        public delegate void OnItemDropped(ItemInstance droppedItemInstance, ItemInstance exchangedWithItemInstance, DraggableItemFrame source);

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (this.ReactToPointerEnter())
            {
                this.backgroundImage.sprite = this.hoveredBackground;
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (this.ReactToPointerEnter())
            {
                this.backgroundImage.sprite = this.defaultBackground;
            }
        }

        /// <summary>
        /// Hover feedback only applies when no drag is in progress and this frame can be dragged.
        /// </summary>
        protected bool ReactToPointerEnter()
        {
            return DragAndDropManager.Instance.currentlyDraggedObject == null && this.CanDrag();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.dragPosDelta = eventData.position - (Vector2)this.transform.position;
        }

        protected virtual bool CanDrag()
        {
            // Empty slots, and frames with allowDrag off, cannot start a drag.
            return this.allowDrag && this.itemInstance != null;
        }

        public void SetDropAccepted()
        {
            this.dropAccepted = true;
        }
    }
}

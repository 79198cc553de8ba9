/*
 * Map tool that forwards cell events like DefaultTool but skips the default actions whenever the
 * public dragging flag is set, as well as when InteractionManager blocks UI interaction; the base
 * handlers run in every case.
 */
using Jalmeria.Map;
using UnityEngine.EventSystems;

namespace Jalmeria.Village.Manager
{
    public class HouseTool : AbstractMapInteractionTool
    {
        /// <summary>
        /// Starts false; while it is true, pointer events reach only the base handlers.
        /// </summary>
        public bool dragging = false;

        public HouseTool() : base(true, false)
        {

        }

        public override void MouseEnterCell(MapCell cell)
        {
            base.MouseEnterCell(cell);

            if (InteractionManager.Instance.UIInteractionPermitted && !dragging)
            {
                DefaultMouseEnterAction(cell);
            }
        }

        public override void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button)
        {
            base.MouseDownOnCell(cell, button);

            if (InteractionManager.Instance.UIInteractionPermitted && !dragging)
            {
                DefaultMouseDownAction(cell, button);
            }
        }

        public override void MouseExitCell(MapCell cell)
        {
            base.MouseExitCell(cell);

            if (InteractionManager.Instance.UIInteractionPermitted && !dragging)
            {
                DefaultMouseExitAction(cell);
            }
        }
    }
}

/*
 * Default map tool. Each cell event goes first to the base class, then, only while
 * InteractionManager permits UI interaction, to the matching default action inherited from
 * AbstractMapInteractionTool.
 */
using Jalmeria.Map;
using Jalmeria.Storm;
using UnityEngine.EventSystems;

namespace Jalmeria.Village.Manager
{
    public class DefaultTool : AbstractMapInteractionTool
    {
        public DefaultTool() : base(true, false)
        {

        }

        public override void MouseEnterCell(MapCell cell)
        {
            base.MouseEnterCell(cell);

            // A blocked UI interaction suppresses only the default action; the base call above
            // still runs.
            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                DefaultMouseEnterAction(cell);
            }
        }

        public override void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button)
        {
            base.MouseDownOnCell(cell, button);

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                DefaultMouseDownAction(cell, button);
            }
        }

        public override void MouseExitCell(MapCell cell)
        {
            base.MouseExitCell(cell);

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                DefaultMouseExitAction(cell);
            }
        }
    }
}

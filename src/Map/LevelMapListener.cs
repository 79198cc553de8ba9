using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Map
{
    /// <summary>
    /// Receives the pointer events of the level map's cells.
    /// </summary>
    public interface LevelMapListener
    {
        void MouseEnterCell(MapCell cell);
        void MouseExitCell(MapCell cell);
        void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button);
        void MouseUpOnCell(MapCell cell, PointerEventData.InputButton button);
        void MouseDragOnCell(MapCell cell, Vector2 delta);
    }
}

using Jalmeria.Map;

namespace Jalmeria.Village.Manager
{
    /// <summary>
    /// A map tool: while selected it listens to the level map and gets the Ctrl+wheel.
    /// </summary>
    public interface MapInteractionTool : LevelMapListener
    {
        void SetSelected(bool selected);
        void OnMouseWheel(float value);
        bool GetInteractWithCellSurfaceOnly();
    }
}

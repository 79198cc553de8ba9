namespace Jalmeria.Map.Wind
{
    /// <summary>
    /// A map entity the wind strikes when it stands higher than the shelter at one of its cells.
    /// </summary>
    public interface IAffectedByWind
    {
        int GetFloorCount(int x, int y);
    }
}

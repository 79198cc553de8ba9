namespace Jalmeria.Map.Wind
{
    /// <summary>
    /// A map entity that shelters the cells downwind of it.
    /// </summary>
    public interface IWindBlocker
    {
        bool[] GetBlockedFloors(int x, int y);
    }
}

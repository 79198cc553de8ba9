using System;

namespace Jalmeria.Map.Physics
{
    /// <summary>
    /// One column (fixed x) of a physics model: cells[y].
    /// </summary>
    [Serializable]
    public class PhysicsModelCellColumn
    {
        public PhysicsModelCell[] cells;
    }
}

using System;

namespace Jalmeria.Map.Physics
{
    /// <summary>
    /// The parts of one floor that an entity fills in a cell; floor is relative to the entity's
    /// first floor.
    /// </summary>
    [Serializable]
    public struct PhysicalSpace
    {
        public int floor;
        public Physics.FloorPartEnum part;
    }
}

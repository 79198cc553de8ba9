using System;

namespace Jalmeria.Map.Physics
{
    /// <summary>
    /// The physical spaces of one cell of a physics model, one per floor used.
    /// </summary>
    [Serializable]
    public class PhysicsModelCell
    {
        public PhysicalSpace[] physicalSpaces;
    }
}

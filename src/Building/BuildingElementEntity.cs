/*
 * A map entity that carries a reference to a BuildingElementInstance.
 */
using UnityEngine;
using Jalmeria.Map;

namespace Jalmeria.Building
{
    [DisallowMultipleComponent]
    public class BuildingElementEntity : MapEntity
    {
        public BuildingElementInstance buildingElementInstance;
    }
}

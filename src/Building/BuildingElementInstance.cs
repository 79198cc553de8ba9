/*
 * Places one building element inside a building. Its position relative to the building, its floor,
 * its orientation from 0 to 3 and its damaged flag together pick the entity it shows.
 */
using UnityEngine;
using Jalmeria.Map;

namespace Jalmeria.Building
{
    [DisallowMultipleComponent]
    public class BuildingElementInstance : MonoBehaviour
    {
        public BuildingElement buildingElement;
        public Vector2I relativePosition;
        public int floor;

        public int orientation; //0 -> 3

        public bool damaged;

        public BuildingElementEntity GetEntity(bool snowy)
        {
            return GetEntity(orientation, snowy);
        }
        public BuildingElementEntity GetEntity(int orientation, bool snowy)
        {
            // The damaged flag is ignored for elements that have no damaged version, so those
            // always use their normal entities.
            return buildingElement.GetEntity(orientation, damaged && IsDamageable(), snowy);
        }

        public void Rotate(bool clockwise)
        {
            Rotate(clockwise ? 1 : -1);
        }

        public void Rotate(int angle)
        {
            // Adding 4 keeps the sum non-negative for turns down to -4 before the modulo. Example:
            // orientation 0 rotated by -1 gives 3.
            orientation = (orientation + angle + 4) % 4;
        }

        public bool IsDamageable()
        {
            return buildingElement.damagedVersion != null;
        }
    }
}

using Jalmeria.Map;
using UnityEngine;

namespace Jalmeria.UI.MapUI
{
    /// <summary>
    /// UI drawn on the map over a building (site progress, damage, dwelling slots). It stays over
    /// the centre of the building's footprint, raised by offset.
    /// </summary>
    public class UIOnMap : MonoBehaviour
    {
        public Vector3 offset;

        [System.NonSerialized]
        public Building.Building building;

        private void LateUpdate()
        {
            Vector2 centre = MapUtility.CellPositionToTransformPosition(building.physicsModel.Width / 2, building.physicsModel.Height / 2);
            transform.position = building.transform.position + (Vector3)centre + offset;
        }
    }
}

/*
 * Holds editor defaults set in the inspector: the default level map size, plus the prefabs,
 * materials and physics models used for empty maps, cells, terrain, water, waterfalls, building
 * grids and items. It has no behaviour of its own.
 */
using UnityEngine;
using Jalmeria.Map;
using Jalmeria.Map.Physics;

namespace Jalmeria {
	public class EditorConfigurationData : MonoBehaviour
	{
        public int levelMapDefaultSize;
        public GameObject emptyLevelMapPrefab;
        public GameObject emptyMapCellPrefab;
        public GameObject defaultOverwaterTerrain;
        public GameObject defaultUnderwaterTerrain;
        public Material defaultCellMaterial;
        public Material highlightedCellMaterial;
        public Material ghostEntityMaterial;
        public GameObject waterPrefab;
        public GameObject nwWaterfallPrefab;
        public GameObject neWaterfallPrefab;
        public MapEntity buildingGridElementPrefab;
        public PhysicsModel itemPhysicsModel;
        public PhysicsModel baseFloorCenterPhysics;
    }
}

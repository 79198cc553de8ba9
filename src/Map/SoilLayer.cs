/*
 * Keeps a cell consistent when one soil layer is added or removed. Both public entry points run
 * one shared routine with a delta of +1 or -1. That routine shifts every soil layer's index at the
 * cell and redraws it, then redraws the terrain. It can also change the cell altitude, and it
 * moves any water depth in the opposite direction, removing the water entity once the depth is
 * gone. Finally it redraws the entities on the neighbouring cells at x-1 and y-1 and refreshes the
 * cell's collider offset.
 */
using Jalmeria.Attribute;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using UnityEngine;

namespace Jalmeria.Map
{
    [RequireComponent(typeof(Harvestable))]
    [RequireComponent(typeof(MapEntity))]
    [RequireComponent(typeof(SoilLayerRenderer))]
    public class SoilLayer : MonoBehaviour
    {
        public Harvestable harvestable;
        public bool fertilizable;

        [FieldToSave]
        public float fertility;

        public SoilLayerRenderer soilLayerRenderer;

        [FieldToSave]
        public int layerIndex;

        /// <summary>
        /// Named layer indices: index 0 is the top layer, the grass.
        /// </summary>
        public static class LayerEnum
        {
            public const int Grass = 0;
        }

        public static void OnLayerRemoved(Vector2I pos, LevelMap levelMap, bool changeAltitude = true)
        {
            AddRemoveLayerCommon(pos, levelMap, -1, changeAltitude);
        }

        public static void BeforeAddLayer(Vector2I pos, LevelMap levelMap, bool changeAltitude = true)
        {
            AddRemoveLayerCommon(pos, levelMap, +1, changeAltitude);
        }

        private static void AddRemoveLayerCommon(Vector2I pos, LevelMap levelMap, int delta, bool changeAltitude = true)
        {
            var soilLayers = levelMap.GetEntityComponentsAtPos<SoilLayer>(pos);
            foreach (var soilLayer in soilLayers)
            {
                // Indices move by one together; for example, on removal (delta -1) the layer at
                // index 2 becomes index 1.
                soilLayer.layerIndex += delta;
                soilLayer.soilLayerRenderer.UpdateRenderer(levelMap);
            }

            var terrainRenderer = levelMap.GetEntityComponentAtPos<TerrainRenderer>(pos);
            terrainRenderer.UpdateRenderer(levelMap);

            if (changeAltitude)
            {
                // With changeAltitude false the altitude stays put, but water depth and redraws
                // still follow delta.
                levelMap.GetCell(pos).Altitude += GameConstants.Instance.surfaceLayerHeight * delta;
            }

            var waterRenderer = levelMap.GetEntityComponentAtPos<WaterRenderer>(pos);
            if (waterRenderer != null)
            {
                // Example with surfaceLayerHeight 10: adding a layer takes 10 off the water
                // height, and if the result is 0 or less the water entity is removed rather than
                // redrawn.
                waterRenderer.height -= GameConstants.Instance.surfaceLayerHeight * delta;

                if (waterRenderer.height <= 0)
                {
                    levelMap.RemoveEntity(waterRenderer.GetComponent<MapEntity>(), true);
                }
                else
                {
                    waterRenderer.UpdateRenderer(levelMap);
                }
            }

            // The pos.x > 0 and pos.y > 0 guards keep the neighbour index from going negative on
            // the first column or row.
            if (pos.x > 0)
            {
                foreach (var ent in levelMap.EntitiesByPos[pos.x - 1][pos.y])
                {
                    var renderer = ent.GetComponent<MapEntityRenderer>();
                    if (renderer != null)
                    {
                        renderer.UpdateRenderer(levelMap);
                    }
                }
            }
            if (pos.y > 0)
            {
                foreach (var ent in levelMap.EntitiesByPos[pos.x][pos.y - 1])
                {
                    var renderer = ent.GetComponent<MapEntityRenderer>();
                    if (renderer != null)
                    {
                        renderer.UpdateRenderer(levelMap);
                    }
                }
            }
            MapUtility.UpdateColliderOffset(levelMap.GetCell(pos));
        }
    }
}

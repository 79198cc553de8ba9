/*
 * Renders grass as one sprite whose graphics depend on the fertility of the layer-0 soil layer
 * under the entity. A snowy variant is used when the renderer is flagged snowy. Snowiness depends
 * on whether `MapUtility` allows snow at the entity's position.
 */
using Jalmeria.Map.Graphics;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    public class GrassRenderer : MapEntityRenderer
    {

        [Serializable]
        public class GrassGraphics
        {
            public SimpleRendererGraphics graphics, snowyGraphics;
        }

        /// <summary>
        /// Indexed by integer fertility, so it needs an entry for each fertility value on the map;
        /// the preview reads entry 2.
        /// </summary>
        public GrassRenderer.GrassGraphics[] graphicsByFertility;
        [Attribute.FieldToSave]
        public int skinIndex;


        public override void OnInit()
        {
            // The skin is drawn from the fertility-0 set and reused for every fertility level, so
            // each set needs at least as many skins.
            skinIndex = UnityEngine.Random.Range(0, graphicsByFertility[0].graphics.SkinCount);
        }
        protected override void AddSprites(LevelMap levelMap)
        {
            SoilLayer topSoilLayer;
            MapEntity centerEntity;
            ScanEntities(levelMap, out topSoilLayer, out centerEntity);
            int fertility = GetFertilityInt(topSoilLayer);
            if (snowy)
            {
                AddSpriteFromGameObject(levelMap, graphicsByFertility[fertility].snowyGraphics.GetSkin(skinIndex), 0, 0);
            }
            else
            {
                AddSpriteFromGameObject(levelMap, graphicsByFertility[fertility].graphics.GetSkin(skinIndex), 0, 0);
            }
        }

        private int GetFertilityInt(SoilLayer soilLayer)
        {
            // Truncates fertility, so 2.7 picks entry 2; no soil layer picks entry 0.
            return soilLayer == null ? 0 : (int)soilLayer.fertility;
        }

        private void ScanEntities(LevelMap levelMap, out SoilLayer topSoilLayer, out MapEntity centerEntity)
        {
            topSoilLayer = null;
            centerEntity = null;
            // Looks only at entities on the grass's own position cell.
            List<MapEntity> mapEntities = levelMap.EntitiesByPos[MapEntity.positionOnMap.x][MapEntity.positionOnMap.y];
            for (int i = 0; i < mapEntities.Count && (topSoilLayer == null || centerEntity == null); i++)
            {
                SoilLayer sl = mapEntities[i].GetComponent<SoilLayer>();
                // Only layer 0 counts as the top soil layer.
                if (sl != null && sl.layerIndex == 0)
                {
                    topSoilLayer = sl;
                }
            }
        }

        public override Sprite GetPreviewSprite()
        {
            return graphicsByFertility[2].graphics.GetSkin(0).GetComponent<SpriteRenderer>().sprite;
        }

        public override bool HasSnowyVersion(LevelMap levelMap, List<MapEntity> ignoreEntities = null)
        {
            // Passes `ignoreEntities` through so callers can exclude entities from the snow test.
            return MapUtility.CanAddSnow(levelMap, MapEntity.positionOnMap, true, ignoreEntities);
        }

    }
}

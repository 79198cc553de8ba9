/*
 * Draws a waterfall as a stack of vertical segments of up to 100 units each, plus foam at the
 * base, an edge sprite at the top and a chop sprite. All of these are anchored at the centre cell
 * of the entity's footprint. Orientation is saved but not read here.
 */
using Jalmeria.Map.Graphics;
using Jalmeria.Attribute;
using UnityEngine;
using System.Collections.Generic;

namespace Jalmeria.Map.Renderer
{
    using Sprite = UnityEngine.Sprite;

    public class WaterfallRenderer : MapEntityRenderer
    {
        public SimpleRendererGraphics[] verticalGraphics;
        public SimpleRendererGraphics bigFoamGraphics;
        public SimpleRendererGraphics smallFoamGraphics;
        public SimpleRendererGraphics edgeGraphics;
        public SimpleRendererGraphics chopGraphics;
        private const int MIN_HEIGHT_FOR_BIG_FOAM = 70;
    
        [FieldToSave]
        public WaterfallOrientation orientation;
        public enum WaterfallOrientation { NW, NE }

        [FieldToSave]
        public int height;

        protected override void AddSprites(LevelMap levelMap)
        {
            int heightLeft = height;

            // Example: height 250 draws verticalGraphics[9] at dy 250 and again at 150, then index
            // ceil(5.0) - 1 = 4 at dy 50. At least ten vertical entries are needed.
            while (heightLeft > 0)
            {
                if (heightLeft >= 100)
                {
                    AddSprite(verticalGraphics[9], 0.1f, levelMap, heightLeft);
                    heightLeft -= 100;
                }
                else
                {
                    AddSprite(verticalGraphics[Mathf.CeilToInt(heightLeft / 10.0f) - 1], 0.1f, levelMap, heightLeft);
                    heightLeft = 0;
                }
            }

            // The big foam is used from height 70 upward.
            AddSprite((height >= MIN_HEIGHT_FOR_BIG_FOAM) ? bigFoamGraphics : smallFoamGraphics, 0.2f, levelMap);
            AddSprite(edgeGraphics, 0.2f, levelMap, dy: height);
            AddSprite(chopGraphics, 0.1f, levelMap);
        }

        private void AddSprite(SimpleRendererGraphics graphics, float zIndex, LevelMap levelMap, float dy = 0)
        {
            // The anchor is the centre cell under integer division: width 3 gives 1, and width 4
            // also gives 1.
            AddSpriteFromGameObject(levelMap, (MapEntity.physicsModel.Width - 1) / 2, (MapEntity.physicsModel.Height - 1) / 2, graphics.GetSkin(0), zIndex + graphics.GetZIndex(0), dy: dy);
        }

        public override Sprite GetPreviewSprite()
        {
            // The preview uses the tallest segment sprite.
            return verticalGraphics[9].GetSkin(0).GetComponent<SpriteRenderer>().sprite;
        }
  
        public override bool HasSnowyVersion(LevelMap levelMap, List<MapEntity> ignoreEntities = null)
        {
            return false;
        }
    }
}

/*
 * Extends the terrain renderer with two extra layered sprites, top soil and a transition, both
 * chosen by the base class's `startSkinIndex`.
 */
using Jalmeria.Map.Graphics;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    public class ComplexTerrainRenderer : TerrainRenderer
    {

        public Sprite[] topSoilSprites;
        public Sprite[] transitionSoilSprites;
        public int topSoilDy = -22;
        /// <summary>
        /// Default vertical offsets, in the sprite API's units, for the two extra layers.
        /// </summary>
        public int transitionSoilDy = -42;

        protected override void AddSprites(LevelMap levelMap)
        {
            // The base terrain sprites are added first; both extra arrays need an entry at
            // `startSkinIndex`.
            base.AddSprites(levelMap);
            AddSpriteFromSpriteRef(levelMap, topSoilSprites[startSkinIndex], topSoilDy, 1);
            AddSpriteFromSpriteRef(levelMap, transitionSoilSprites[startSkinIndex], transitionSoilDy, 2);
        }

        /// <summary>
        /// Returns null when no top soil sprites are set.
        /// </summary>
        public override Sprite GetPreviewSprite()
        {
            if (topSoilSprites == null || topSoilSprites.Length == 0)
            {
                return null;
            }
            return topSoilSprites[0];
        }
    }
}

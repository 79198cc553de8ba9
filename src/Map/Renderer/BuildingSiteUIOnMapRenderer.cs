/*
 * Renders a building-site marker as a single sprite taken from the prefab `graphicsPrefab`, which
 * also gives the preview sprite.
 */
using Jalmeria.Map.Animation;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    public class BuildingSiteUIOnMapRenderer : UIOnMapRenderer
    {

        public Graphics.BuildingSiteUIOnMapGraphics graphicsPrefab;

        protected override void AddSprites(LevelMap levelMap)
        {
            AddSpriteFromGameObject(levelMap, graphicsPrefab.gameObject, 0, 0);
        }

        public override Sprite GetPreviewSprite()
        {
            // A missing prefab yields no preview; adding sprites still requires the prefab.
            if (graphicsPrefab == null)
            {
                return null;
            }
            return graphicsPrefab.GetComponent<SpriteRenderer>().sprite;
        }
    }
}

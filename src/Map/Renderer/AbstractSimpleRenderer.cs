/*
 * Base renderer for entities drawn from one sprite set with several skins. Subclasses supply the
 * graphics through `GetGraphics`, `GetSkinCount` and `GetPreviewGraphics`. The renderer either
 * shows one chosen skin or stacks all skins, placed at the center cell of the footprint. After
 * being added to the map, it copies any animator controller from the graphics onto its first cell
 * element.
 */
using Jalmeria.Map.Graphics;
using System;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    public abstract class AbstractSimpleRenderer : MapEntityRenderer
    {
        public bool useAllSprites;
        /// <summary>
        /// Saved so the random skin chosen in `OnInit` survives save and load.
        /// </summary>
        [Attribute.FieldToSave]
        public int skinIndex;
        public float zIndex;

        public Sprite specialPreviewSprite;
        public Vector2I cellCoordsDelta;

        public override void OnInit()
        {
            // A random skin is chosen only in single-skin mode; with all sprites shown, the index
            // is unused.
            if (!useAllSprites)
            {
                skinIndex = UnityEngine.Random.Range(0, GetSkinCount());
            }
        }
        protected override void AddSprites(LevelMap levelMap)
        {
            SimpleRendererGraphics simpleRendererGraphics = GetGraphics(levelMap);
            if (useAllSprites)
            {
                for (int i = 0; i < simpleRendererGraphics.SkinCount; i++)
                {
                    // The footprint's center cell is (Width-1)/2, which is 1 for both widths 3 and
                    // 4. Skin i gets an extra z of i*0.1/SkinCount, so 4 skins get 0, 0.025, 0.05
                    // and 0.075 and stay within 0.1 of each other.
                    AddSpriteFromGameObject(levelMap, (MapEntity.physicsModel.Width - 1) / 2 + cellCoordsDelta.x, (MapEntity.physicsModel.Height - 1) / 2 + cellCoordsDelta.y, simpleRendererGraphics.GetSkin(i), zIndex + simpleRendererGraphics.GetZIndex(i) + i * 0.1f / simpleRendererGraphics.SkinCount, 0f);
                }
            }
            else
            {
                AddSpriteFromGameObject(levelMap, (MapEntity.physicsModel.Width - 1) / 2 + cellCoordsDelta.x, (MapEntity.physicsModel.Height - 1) / 2 + cellCoordsDelta.y, simpleRendererGraphics.GetSkin(skinIndex), zIndex + simpleRendererGraphics.GetZIndex(skinIndex), 0f);
            }
        }

        public override Sprite GetPreviewSprite()
        {
            if (specialPreviewSprite != null)
            {
                return specialPreviewSprite;
            }
            // Returns null when there are no graphics or no skins; otherwise it uses the sprite of
            // the first skin's child.
            SimpleRendererGraphics simpleRendererGraphics = GetPreviewGraphics();
            if (simpleRendererGraphics == null || simpleRendererGraphics.SkinCount == 0)
            {
                return null;
            }
            return simpleRendererGraphics.GetSkin(0).GetComponentInChildren<SpriteRenderer>().sprite;
        }

        public override void AddToMap(LevelMap levelMap)
        {
            // Runs first so the cell elements exist before an animator is attached to the first
            // one.
            base.AddToMap(levelMap);
            Animator originalAnimator = GetGraphics(levelMap).GetComponent<Animator>();
            if (originalAnimator != null)
            {
                Animator newAnimator = GetCellElements(levelMap)[0][0].gameObject.AddComponent<Animator>();
                newAnimator.runtimeAnimatorController = originalAnimator.runtimeAnimatorController;
            }
        }

        public abstract SimpleRendererGraphics GetGraphics(LevelMap levelMap);
        public abstract int GetSkinCount();
        public abstract SimpleRendererGraphics GetPreviewGraphics();

    }
}

/*
 * Renders a fish with one graphics set per movement direction. The set follows
 * `movingOnWater.CurrentDirection`. A saved per-skin flag array decides which skins are drawn, and
 * `UpdateRenderer` realigns the drawn sprites with the current direction's skins.
 */
using Jalmeria.Attribute;
using Jalmeria.Map.Animation;
using Jalmeria.Map.Graphics;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    public class FishRenderer : MapEntityRenderer
    {

        /// <summary>
        /// All four sets are indexed with the same skin indices, so they should have the same skin
        /// count.
        /// </summary>
        public SimpleRendererGraphics nwGraphics, neGraphics, swGraphics, seGraphics;
        public float zIndex;
        public MovingOnWater movingOnWater;
        [FieldToSave]
        public bool[] spriteDisplayed;

        public override void OnInit()
        {
            spriteDisplayed = Utility.InitArray<bool>(nwGraphics.SkinCount, true);
        }

        public override Sprite GetPreviewSprite()
        {
            return nwGraphics.GetSkin(0).GetComponent<SpriteRenderer>().sprite;
        }

        protected override void AddSprites(LevelMap levelMap)
        {
            SimpleRendererGraphics srg = GetGraphics(movingOnWater.CurrentDirection);

            for (int i = 0; i < srg.SkinCount; i++)
            {
                if (spriteDisplayed[i])
                {
                    AddSpriteFromGameObject(levelMap, (MapEntity.physicsModel.Width - 1) / 2, (MapEntity.physicsModel.Height - 1) / 2, srg.GetSkin(i), zIndex + srg.GetZIndex(i) + i * 0.1f / srg.SkinCount, 0f);
                }
            }
        }

        private SimpleRendererGraphics GetGraphics(Vector2I direction)
        {
            // A direction x of 1 gives se and -1 gives nw; otherwise a y of 1 gives sw, and
            // anything else, including (0,0), gives ne.
            if (direction.x == 1)
            {
                return seGraphics;
            }
            if (direction.x == -1)
            {
                return nwGraphics;
            }
            if (direction.y == 1)
            {
                return swGraphics;
            }
            return neGraphics;
        }

        public override bool HasSnowyVersion(LevelMap levelMap, List<MapEntity> ignoreEntities = null)
        {
            // Never snowy, so the snow pass in `PlantUtil` leaves fish alone.
            return false;
        }

        /// <summary>
        /// Picks a random skin index whose shown flag equals `displayed`, or returns -1 when none
        /// does.
        /// </summary>
        public int GetRandomSpriteIndex(bool displayed)
        {
            List<int> indexes = new List<int>();
            for (int i = 0; i < spriteDisplayed.Length; i++)
            {
                if (spriteDisplayed[i] == displayed)
                {
                    indexes.Add(i);
                }
            }
            if (indexes.Count == 0)
            {
                return -1;
            }
            return indexes[UnityEngine.Random.Range(0, indexes.Count)];
        }

        public override void UpdateRenderer(LevelMap levelMap)
        {
            base.UpdateRenderer(levelMap);
            SimpleRendererGraphics srg = GetGraphics(movingOnWater.CurrentDirection);
            int i = 0;
            // Relies on the keys staying in the same order as the skins added. Hidden skins were
            // skipped when adding, so they are skipped here too.
            foreach (GameObject go in spriteObjectDatas.Keys)
            {
                // With flags [true, false, true], the two sprite objects map to skins 0 and 2.
                while (!spriteDisplayed[i])
                {
                    i++;
                }
                go.transform.localRotation = srg.GetSkin(i).transform.localRotation;
                go.GetComponent<SpriteRenderer>().flipX = srg.GetSkin(i).GetComponent<SpriteRenderer>().flipX;
                i++;
            }
        }
    }
}

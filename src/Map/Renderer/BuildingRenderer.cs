/*
 * Renders a building by drawing every element instance of the building. Each element's sprites
 * come from the `MultiCellRenderer` graphics grid of its snowy or plain entity. Sprites are lifted
 * per floor in both z-order and height, and each sprite object is tagged with the element that
 * produced it.
 */
using Jalmeria.Building;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    /// <summary>
    /// Requires a `Building` component because `MapEntity` is cast to `Building`.
    /// </summary>
    [RequireComponent(typeof(Building.Building))]
    public class BuildingRenderer : MapEntityRenderer
    {
        public override bool HasSnowyVersion(LevelMap levelMap, List<MapEntity> ignoreEntities = null)
        {
            // Always true, so `PlantUtil` always keeps the building's snowy flag in step with the
            // snow line.
            return true;
        }

        protected override void AddSprites(LevelMap levelMap)
        {
            Building.Building building = (Building.Building)MapEntity;
            List<BuildingElementInstance> buildingElementInstances = building.GetElementInstances(false);
            foreach (BuildingElementInstance buildingElementInstance in buildingElementInstances)
            {
                AddElementSprites(buildingElementInstance, levelMap);
            }
        }

        /// <summary>
        /// Also returns the created markers, so a caller can add one element and keep the sprites
        /// it produced.
        /// </summary>
        public List<BuildingElementSprite> AddElementSprites(BuildingElementInstance elementInstance, LevelMap levelMap)
        {
            List<BuildingElementSprite> buildingElementSprites = new List<BuildingElementSprite>();


            // Picks the element's snowy or plain entity by this renderer's current `snowy` flag.
            MultiCellRenderer mcr = elementInstance.GetEntity(snowy).GetComponent<MultiCellRenderer>();
            for (int i = 0; i < mcr.graphics.Width; i++)
            {
                for (int j = 0; j < mcr.graphics.Height; j++)
                {
                    Graphics.MultiCellRendererGraphicsSprite[] sprites = mcr.graphics.GetSprites(i, j);
                    foreach (Graphics.MultiCellRendererGraphicsSprite sprite in sprites)
                    {
                        // Floor 1 gets no offset; floor 3 is lifted by two `Z_INDICES_PER_FLOOR`
                        // in z and two `FLOOR_HEIGHT` in height.
                        GameObject go = AddSpriteFromGameObject(levelMap, i + elementInstance.relativePosition.x, j + elementInstance.relativePosition.y, sprite.gameObject, sprite.zIndex + (elementInstance.floor - 1) * Z_INDICES_PER_FLOOR, (elementInstance.floor - 1) * MapCell.FLOOR_HEIGHT);
                        // Links each sprite object back to its element instance.
                        BuildingElementSprite bes = go.AddComponent<BuildingElementSprite>();
                        bes.buildingElementInstance = elementInstance;
                        buildingElementSprites.Add(bes);
                    }
                }
            }

            return buildingElementSprites;
        }

        public override Sprite GetPreviewSprite()
        {
            return ((Building.Building)MapEntity).icon;
        }

    }
}

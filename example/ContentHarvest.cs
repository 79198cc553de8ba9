using System.Linq;
using Jalmeria.Map;
using Jalmeria.Map.Physics;
using Jalmeria.Map.Plant;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.Example
{
    /// <summary>
    /// The harvest's part: the fish shoals and the lizards as harvestables, the details panel
    /// and the tooltip that show what a harvest needs and gives.
    /// </summary>
    public static partial class Content
    {
        /// <summary>Product frames of the harvest panel and tooltip: products, and one for a surprise.</summary>
        public const int HarvestFrames = 8;

        /// <summary>A shoal is fished by hand with a rod; a lizard, a critter, is hunted.</summary>
        public static void BuildHarvestables()
        {
            // A shoal swims in the water's centre, where a pointer on the water finds it.
            FishPrefab.GetComponent<MapEntity>().physicsModel.SetSpacesAt(0, 0, new[]
            {
                new PhysicalSpace { part = (Physics.FloorPartEnum)Physics.AnimalLayerEnum.SmallFish },
                new PhysicalSpace { floor = (int)Physics.FloorEnum.UnderwaterFloor - (int)Physics.FloorEnum.AnimalLayer, part = Physics.FloorPartEnum.Center },
            });
            Harvest(FishPrefab.gameObject, "Fishing", 2, "Fish 2");
            // A quarry digging down to a vein gets the rock the ore lies in.
            foreach (string ore in new[] { "Cassiterite", "Malachite", "Magnetite" })
            {
                Harvest(MapEntities[ore + " Vein"].gameObject, "Mining", 3, "Granite Stone 1");
            }
            // A lizard stands on its cell's centre.
            GameObject lizard = MapEntities["Lizard"].gameObject;
            lizard.GetComponent<MapEntity>().physicsModel.SetSpacesAt(0, 0, new[] { new PhysicalSpace { part = Physics.FloorPartEnum.Center } });
            lizard.AddComponent<Animal>();
            Harvest(lizard, "Hunting", 1, "Meat 1");
        }

        /// <summary>The harvest details panel: its preview in a laid-out frame, its product frames.</summary>
        public static void HarvestPanel(HarvestDetailsPanel panel)
        {
            panel.gameObject.AddComponent<RectTransform>();
            GameObject preview = new GameObject("Preview");
            preview.transform.SetParent(panel.transform, false);
            preview.AddComponent<RectTransform>();
            preview.AddComponent<LayoutElement>();
            panel.image = Scenes.Parts<Image>(preview.transform, 1)[0];
            panel.productItemFrames = Scenes.Parts<ProductItemFrame>(panel, HarvestFrames);
            panel.harvestButtonKey = "HarvestButton";
            panel.recycleButtonKey = "RecycleButton";
            panel.harvestActionSprite = panel.recycleActionSprite = Blank;
            // A plant's next stages, each line's image with the tooltip that names the stage.
            panel.plantDetails = PlantDetails(panel, "Plant Details Line");
        }

        /// <summary>
        /// A plant's details: each column's title is its first child, which the details keep when
        /// they empty the column for another plant.
        /// </summary>
        public static PlantDetails PlantDetails(Component owner, string lineName)
        {
            PlantDetails details = Scenes.Parts<PlantDetails>(owner, 1)[0];
            details.evolutionColumn = UiObject("Evolution Column", details.transform).transform;
            details.evolutionTitle = UiObject("Evolution Title", details.evolutionColumn);
            details.spawnColumn = UiObject("Spawn Column", details.transform).transform;
            details.spawnTitle = UiObject("Spawn Title", details.spawnColumn);
            details.plantDetailsLinePrefab = Scenes.Prefab<PlantDetailsLine>(lineName, l =>
            {
                l.nextStageImage = Scenes.Parts<Image>(l, 1)[0];
                l.nextStageImage.gameObject.AddComponent<ToolTipDisplayer>();
            });
            return details;
        }

        /// <summary>
        /// The building details' panel for a producing building (farming, fishing, mine, quarry):
        /// its button fills a bar under a growing mask while the villager works there.
        /// </summary>
        public static void FarmingBuildingPanel(BuildingDetails details)
        {
            GameObject go = new GameObject("Farming Building Details");
            go.transform.SetParent(details.transform, false);
            go.AddComponent<RectTransform>();
            go.SetActive(false);
            FarmingBuildingDetails panel = go.AddComponent<FarmingBuildingDetails>();
            GameObject button = new GameObject("Produce Button");
            button.transform.SetParent(go.transform, false);
            button.AddComponent<RectTransform>();
            button.AddComponent<Button>();
            GameObject fill = new GameObject("Produce Button Fill");
            fill.transform.SetParent(button.transform, false);
            fill.AddComponent<RectTransform>();
            fill.AddComponent<Mask>();
            panel.okButtonAnim = fill.AddComponent<ProgressBarAnim>();
            Scenes.Parts<Image>(fill.transform, 1)[0].gameObject.AddComponent<RectTransform>();
            panel.animationIterationDuration = 0.5f;
            details.farmingBuildingDetails = panel;
        }

        /// <summary>The tooltip that follows the pointer over what can be harvested.</summary>
        public static void HarvestTooltip(HarvestTooltip tooltip)
        {
            tooltip.gameObject.AddComponent<RectTransform>();
            tooltip.productItemFrames = Scenes.Parts<ProductItemFrame>(tooltip, HarvestFrames);
            tooltip.harvestActionSprite = tooltip.recycleActionSprite = Blank;
            tooltip.appearanceDelay = 0.5f;
        }
    }
}

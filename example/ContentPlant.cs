using System.Collections.Generic;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Recipe;
using Jalmeria.UI.Plant;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;
using Part = Jalmeria.Map.Physics.Physics.FloorPartEnum;

namespace Jalmeria.Example
{
    /// <summary>
    /// The plant tab's content: hand-sown seeds that sprout into the map's young plants, the plant
    /// recipes grouped in lists (crops, trees, soil), and the level scene's plant tab with its
    /// group buttons and the tab item that opens it with the plant tool.
    /// </summary>
    public static partial class Content
    {
        /// <summary>Plant recipes by the name of the item they consume.</summary>
        public static Dictionary<string, PlantRecipe> PlantRecipes;

        /// <summary>The plant tab's groups of recipes: crops, trees and soil.</summary>
        public static PlantRecipeList Crops, Trees, Soils;

        /// <summary>The marks the plant tool lays on the hovered cell, where the ghost may or may not be placed.</summary>
        public static MapEntity ValidCellMarker, InvalidCellMarker;

        /// <summary>The level scene's tab item that opens the plant tab; set when the level is built.</summary>
        public static TabItem PlantTabItem;

        /// <summary>Days a sown seed takes to sprout.</summary>
        public const int SproutDays = 2;

        static partial void BuildPlantRecipes()
        {
            PlantRecipes = new Dictionary<string, PlantRecipe>();
            ValidCellMarker = Entity<MapEntity>("Valid Cell", 2, 0, go => Simple(go));
            InvalidCellMarker = Entity<MapEntity>("Invalid Cell", 2, 0, go => Simple(go));
            Crops = PlantList("Crops", ("Wheat Seeds", 1, "Young Wheat", "Wild Wheat", 1), ("Berry Bush Seeds", 1, "Berry Bush Sprout", "Berry Bush", 1));
            Trees = PlantList("Trees", ("Oak Seeds", 1, "Oak Sapling", "Oak Tree", 2));
            Soils = PlantList("Soil", ("Soil", 2, null, "Fertile Soil", 2));

            // Wild wheat seeds itself on the first day of summer, one to two cells away, on fertile
            // soil not crowded by more than two wheat plants.
            SimpleReproductionBehaviour seeding = MapEntities["Wild Wheat"].gameObject.AddComponent<SimpleReproductionBehaviour>();
            seeding.reproductionTimes = new[] { new SimpleReproductionBehaviour.ReproductionTime { season = Climate.Season.SUMMER, day = 0 } };
            seeding.minSpawnRadius = 1;
            seeding.maxSpawnRadius = 2;
            seeding.areaToCheckRadius = 1.5f;
            seeding.maxSimilarIndividuals = 2;
            seeding.maxAltitude = 1000;
            seeding.requiredEntity = MapEntities["Fertile Soil"];
        }

        /// <summary>
        /// A list of recipes: each consumes the item and lays on the map a sown seed that sprouts
        /// into the young plant, or, with no young plant, the grown-up entity itself (a soil layer).
        /// </summary>
        private static PlantRecipeList PlantList(string name, params (string item, int quantity, string sprout, string grown, int time)[] recipes)
        {
            PlantRecipe[] list = new PlantRecipe[recipes.Length];
            for (int i = 0; i < recipes.Length; i++)
            {
                (string item, int quantity, string sprout, string grown, int time) = recipes[i];
                MapEntity young = sprout == null ? MapEntities[grown] : Entity<MapEntity>("Sown " + item, 1, Part.Center, go =>
                {
                    Simple(go);
                    go.AddComponent<HandSownSeed>();
                    Map.Plant.Plant plant = go.AddComponent<Map.Plant.Plant>();
                    plant.species = MapEntities[sprout].GetComponent<Map.Plant.Plant>().species;
                    plant.alive = true;
                    plant.requiredFertility = 1;
                    ChangingWithTime growth = go.AddComponent<ChangingWithTime>();
                    growth.replacementEntity = MapEntities[sprout];
                    growth.delayAmount = SproutDays;
                });
                list[i] = PlantRecipes[item] = Scenes.Prefab<PlantRecipe>(grown + " Recipe", r =>
                {
                    r.seedItem = Items[item];
                    r.requiredQuantity = quantity;
                    r.youngPlant = young;
                    r.grownUpPlant = MapEntities[grown];
                    r.requiredTime = time;
                });
            }
            return Scenes.Prefab<PlantRecipeList>(name, l => l.recipes = list);
        }

        /// <summary>
        /// The level's plant tab: a group button for each recipe list (crops first, the default)
        /// and one for harvesting soil, the farming skill, the plant tool's cell markers, and a tab
        /// item under the tab selector that opens the tab with the plant tool.
        /// </summary>
        public static void PlantTab(PlantTabContent tab)
        {
            tab.defaultSkillRequirement = new SkillRequirement { skill = Skills["Farming"] };
            tab.smallRecipeButtonSize = new Vector2I(64, 64);
            tab.bigRecipeButtonSize = new Vector2I(96, 96);
            tab.notEnoughMaterialBackgroundColor = Color.red;
            tab.plantGroupButtons = new[] { GroupButton(tab, Crops), GroupButton(tab, Trees), GroupButton(tab, Soils) };
            tab.defaultGroupButton = tab.plantGroupButtons[0];
            tab.harvestSoilButton = GroupButton(tab, null);

            PlantTool tool = Scenes.Find<PlantTool>();
            tool.validCellEntityPrefab = ValidCellMarker;
            tool.invalidCellEntityPrefab = InvalidCellMarker;

            TabSelector selector = Scenes.Find<TabSelector>();
            GameObject item = new GameObject("Plant Tab");
            item.transform.SetParent(selector.transform, false);
            PlantTabItem = item.AddComponent<TabItem>();
            PlantTabItem.titleKey = "PlantTabTitle";
            PlantTabItem.content = tab;
            PlantTabItem.mapInteractionTool = tool;
        }

        private static PlantGroupButton GroupButton(PlantTabContent tab, PlantRecipeList list)
        {
            GameObject go = new GameObject(list == null ? "Harvest Soil" : list.name);
            go.transform.SetParent(tab.transform, false);
            go.AddComponent<Button>();
            go.AddComponent<FMODUnity.StudioEventEmitter>();
            PlantGroupButton button = go.AddComponent<PlantGroupButton>();
            button.plantRecipeList = list;
            return button;
        }
    }
}

/*
 * Builds the survival level's assets (two wind storms, a goal list with one objective, the level
 * data) and three difficulty presets, then hands these and other shared content to the scene
 * managers. BuildLevels must run before SurvivalMenu and Levels, because those two copy the static
 * fields it fills and would otherwise copy null. Parameters builds all three presets, which differ
 * only in storm frequency. Constants fills each public VillagerModifier field by reflection,
 * looking its value up in Modifiers by the field's name.
 */
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Objectives;
using Jalmeria.Recipe;
using Jalmeria.Storm;
using Jalmeria.UI;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.Example
{
    /// <summary>
    /// The values that the scenes' managers hold: constants, the database, the survival presets,
    /// the levels and the campaign.
    /// </summary>
    public static partial class Content
    {
        public static LevelData Survival;
        public static WindStorm Storm;
        public static WindStorm Tornado;
        public static NewSurvivalGameParameters Peaceful, Normal, Merciless;

        /// <summary>The levels: the survival level data with its generated storms and arrivals, and its goal.</summary>
        public static void BuildLevels()
        {
            // The milder storm: 2 wind damage and a 0.5 chance of crates.
            Storm = Scenes.Prefab<WindStorm>("Storm", s =>
            {
                s.windDamage = 2;
                s.cratesProbability = 0.5f;
            });
            // Tornado is not in the generated storm list below, so storm generation never uses it
            // here.
            Tornado = Scenes.Prefab<WindStorm>("Tornado", s =>
            {
                s.windDamage = 5;
                s.windSpeedMultiplier = 2f;
            });
            // The survival level's one objective, required to win: ten of one ore in stock, dug from a mine.
            Objective storeOre = Goal<ItemOfCategInStockObjective>("Store Ore", "ObjectiveStoreOre", o =>
            {
                // Any ore counts, because the goal checks the "Ore" category rather than one item.
                o.materialCategory = categories["Ore"];
                o.goalValue = 10;
                o.requiredToWin = true;
            });
            ObjectiveList goals = Scenes.Prefab<ObjectiveList>("Survival Objectives", l => l.objectives = new[] { storeOre });
            Survival = Scenes.Prefab<LevelData>("Survival", l =>
            {
                l.mapGenerator = MapGenerator;
                l.customSize = 32;
                l.raft2SpotsPrefab = Raft2SpotsPrefab;
                l.raft3SpotsPrefab = Raft3SpotsPrefab;
                l.crateContentList = CrateContents;
                l.useGeneratedArrivals = true;
                // The next raft's delay is drawn between 3 and 6, and the next storm's between 8
                // and 12.
                l.generatedArrivalsData.minRaftDelay = 3;
                l.generatedArrivalsData.maxRaftDelay = 6;
                l.useGeneratedStorms = true;
                l.generatedStormsData.minStormDelay = 8;
                l.generatedStormsData.maxStormDelay = 12;
                // Storm is the only entry, and it is limited to fall and winter.
                l.generatedStormsData.stormDatas = new[]
                {
                    new LevelData.GeneratedStormsData.StormData { storm = Storm, seasons = new[] { Climate.Season.FALL, Climate.Season.WINTER } },
                };
                l.objectiveList = goals;
            });
            // All presets share a medium island, a spring start and optimal resources. These are
            // the values whose buttons start selected in the survival menu.
            Peaceful = Parameters("Peaceful", NewSurvivalGameParameters.StormFrequency.None);
            Normal = Parameters("Normal", NewSurvivalGameParameters.StormFrequency.Normal);
            Merciless = Parameters("Merciless", NewSurvivalGameParameters.StormFrequency.Frequent);
        }

        private static NewSurvivalGameParameters Parameters(string name, NewSurvivalGameParameters.StormFrequency frequency)
        {
            return Scenes.Prefab<NewSurvivalGameParameters>(name + " Parameters", p =>
            {
                p.proportionDatas = ProportionDatas;
                p.stormFrequency = frequency;
                p.startSeason = Climate.Season.SPRING;
                p.islandSize = NewSurvivalGameParameters.IslandSize.Medium;
                p.resourceDistribution = NewSurvivalGameParameters.ResourceDistribution.Optimal;
            });
        }

        public static void Constants(GameConstants constants)
        {
            constants.farmerSkill = Skills["Farming"];
            constants.pickaxeToolCateg = ToolCategories["Pickaxe"];
            constants.waterEntity = WaterEntity;
            // GetFields() returns only public fields, so a modifier field must be public and must
            // have a key in Modifiers that matches its name exactly.
            foreach (System.Reflection.FieldInfo field in typeof(GameConstants).GetFields())
            {
                if (field.FieldType == typeof(VillagerModifier))
                {
                    field.SetValue(constants, Modifiers[field.Name]);
                }
            }
        }

        public static void Database(Database database)
        {
            database.itemList = ItemList();
            database.buildingList = BuildingList;
            database.craftRecipeLists = CraftRecipeLists;
            // ToArray takes a snapshot, so skills added to Skills after this call are not in the
            // database.
            database.skills = Skills.Values.ToArray();
            database.traitDatas = Traits.ToArray();
        }

        public static void SurvivalMenu(SurvivalMenu menu)
        {
            menu.peacefulParams = Peaceful;
            menu.normalParams = Normal;
            menu.mercilessParams = Merciless;
        }

        public static void Campaign(CampaignManager campaign)
        {
            campaign.villagers = Villagers.ToArray();
            campaign.scenarios = Scenarios;
        }

        public static void Levels(LevelController controller)
        {
            controller.survivalLevelData = Survival;
            // An empty array rather than null, so the controller holds no test levels and the
            // survival level is its only level.
            controller.testLevelDatas = new LevelData[0];
        }
    }
}

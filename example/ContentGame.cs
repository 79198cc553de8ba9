/*
 * Builds the village's shared content and hands it to the game. BuildModifiers turns a table of
 * names with health and time values into villager modifier prefabs, keyed by name.
 * BuildVillageContent first sets each collection to an empty default, then runs the partial build
 * steps in a fixed order, and those steps fill or replace the collections. TipsManager reads
 * DefaultTip and Tips, so it needs BuildVillageContent to have run first.
 */
using System.Collections.Generic;
using Jalmeria.Building;
using Jalmeria.Recipe;
using Jalmeria.Tips;
using Jalmeria.Village;

namespace Jalmeria.Example
{
    /// <summary>
    /// The village's content: health and time modifiers, buildings, craft recipes and the
    /// campaign's scenarios.
    /// </summary>
    public static partial class Content
    {
        public static Dictionary<string, VillagerModifier> Modifiers;
        public static BuildingList BuildingList;
        public static CraftRecipeList[] CraftRecipeLists;
        public static Scenario[] Scenarios;
        public static DefaultTip DefaultTip;
        public static AbstractTip[] Tips;

        /// <summary>The modifiers that GameConstants names: health and time for the next turn.</summary>
        public static void BuildModifiers()
        {
            // A fresh dictionary, so a second call rebuilds the modifiers instead of adding to the
            // old ones.
            Modifiers = new Dictionary<string, VillagerModifier>();
            (string name, int health, int time)[] table =
            {
                ("starvingModifier", -2, 0), ("fullStomachModifier", 1, 0), ("outdoorSleepingModifier", -1, -1),
                ("wellClothedOutdoorSleepingModifier", 0, -1), ("coldSensitiveOutdoorSleepingModifier", -2, -1),
                ("fragileHealthOutdoorSleepingModifier", -2, -1), ("fearfulOutdoorSleepingModifier", -1, -2),
                ("goodSleepModifier", 1, 1), ("insomniacModifier", 0, -1), ("sleepingWithNoisyVillagerModifier", 0, -1),
                ("asocialModifier", 0, -1), ("socialModifer", 0, 1), ("longSleeperModifier", 0, -1),
                ("lowHealthModifier", 0, -2), ("highHealthModifier", 0, 1),
            };
            foreach ((string name, int health, int time) in table)
            {
                // The key keeps the full name, but the prefab name drops the suffix in either
                // spelling: "starvingModifier" becomes "starving" and "socialModifer" becomes
                // "social".
                Modifiers[name] = Scenes.Prefab<VillagerModifier>(name.Replace("Modifier", "").Replace("Modifer", ""), m =>
                {
                    m.icon = Blank;
                    m.healthModifier = health;
                    m.timeModifier = time;
                });
            }
        }

        /// <summary>Buildings, recipes, scenarios and tips: each part of the content fills its own.</summary>
        public static void BuildVillageContent()
        {
            // Empty defaults keep every field non-null even when a build step adds nothing;
            // BuildCraftRecipes, for one, replaces CraftRecipeLists with its Tools and Materials
            // lists.
            BuildingList = Scenes.Prefab<BuildingList>("Building List", l => l.groups = new BuildingGroup[0]);
            CraftRecipeLists = new CraftRecipeList[0];
            Scenarios = new Scenario[0];
            DefaultTip = Scenes.Prefab<DefaultTip>("Default Tip", t => t.textKey = "TipDefault");
            Tips = new AbstractTip[0];
            BuildBuildings();
            BuildCraftRecipes();
            BuildPlantRecipes();
            BuildTips();
            BuildScenarios();
            BuildSelection();
        }

        static partial void BuildBuildings();
        static partial void BuildCraftRecipes();
        static partial void BuildPlantRecipes();
        static partial void BuildTips();
        static partial void BuildScenarios();
        static partial void BuildSelection();

        public static void TipsManager(TipsManager tips)
        {
            tips.defaultTip = DefaultTip;
            tips.conditionalTips = Tips;
            // One display counter per tip, matched to Tips by index.
            tips.currentDisplayTimes = new int[Tips.Length];
            // -1 matches no tip's index, so no tip counts as the last one shown.
            tips.lastShownTipIndex = -1;
        }
    }
}

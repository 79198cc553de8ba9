using System;
using System.Linq;
using Jalmeria.Objectives;
using Jalmeria.UI;
using Jalmeria.UI.Window;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.Example
{
    /// <summary>
    /// The campaign: five scenarios on small generated islands, each unlocking a villager of its
    /// own, with objectives of the kinds the game tracks.
    /// </summary>
    public static partial class Content
    {
        /// <summary>A fixed team of three; end one day to win; the objectives window stays open. Playable in the demo.</summary>
        public static Scenario FirstLanding;
        /// <summary>Requires First Landing; the chosen team survives until the deadline. Playable in the demo.</summary>
        public static Scenario HardTimes;
        /// <summary>Stock and skill goals to reach before the deadline, with two farmers near their first level. Not in the demo.</summary>
        public static Scenario Settlers;
        /// <summary>A fixed team with a frail villager, and a loss if anyone dies. Not in the demo.</summary>
        public static Scenario Castaways;
        /// <summary>The chosen team places a dwelling, then finishes it to win. Playable in the demo.</summary>
        public static Scenario Builders;
        /// <summary>The villagers the scenarios unlock, locked until their scenario is cleared; Gus is frail.</summary>
        public static Villager Gus, Hana, Ivo, Jon, Kai;
        /// <summary>The scenarios' objectives.</summary>
        public static Objective EndDay, NobodyDies, StoreFood, StoreSeeds, StoreFiber, SkilledFarmers, ThreeTrees, HealthLost,
            PlaceDwelling, FinishDwelling, FinishThatch;

        static partial void BuildScenarios()
        {
            Gus = NewVillager("Gus", 3, Villager.Trait.Social);
            Hana = NewVillager("Hana", 9, Villager.Trait.Builder);
            Ivo = NewVillager("Ivo", 10, Villager.Trait.Cook);
            Jon = NewVillager("Jon", 10, Villager.Trait.Lucky);
            Kai = NewVillager("Kai", 10, Villager.Trait.Builder);
            foreach (Villager farmer in new[] { Hana, Ivo })
            {
                farmer.knownSkills.First(k => k.skill == Skills["Farming"]).progress = 0.96f;
            }
            Villagers.AddRange(new[] { Gus, Hana, Ivo, Jon, Kai });

            EndDay = Goal<EndTurnObjective>("End the First Day", "ObjectiveEndDay", o => o.requiredToWin = true);
            FirstLanding = NewScenario("First Landing", "101", 5, Gus, true, new[] { EndDay }, s =>
            {
                s.fixedTeam = Villagers.Take(3).ToArray();
                s.allowCloseObjectives = false;
            });

            NobodyDies = Goal<DeadVillagerObjective>("Nobody Dies", "ObjectiveNobodyDies", o =>
            {
                o.gameLostIfCompleted = true;
                o.gameLostMessageKey = "GameLostVillagerDied";
            });
            HardTimes = NewScenario("Hard Times", "102", 3, Hana, true, new[] { NobodyDies }, s => s.requirements = new[] { FirstLanding });

            StoreFood = Goal<FoodInStockObjective>("Store Food", "ObjectiveStoreFood", o => o.goalValue = 6);
            StoreSeeds = Goal<ExactItemInStockObjective>("Store Seeds", "ObjectiveStoreSeeds", o =>
            {
                o.item = Items["Berry Bush Seeds"];
                o.goalValue = 2;
            });
            StoreFiber = Goal<ItemOfCategInStockObjective>("Store Fiber", "ObjectiveStoreFiber", o =>
            {
                o.materialCategory = categories["Fiber"];
                o.goalValue = 3;
            });
            SkilledFarmers = Goal<ReachSkillLevelObjective>("Skilled Farmers", "ObjectiveSkilledFarmers", o =>
            {
                o.skill = Skills["Farming"];
                o.level = 1;
                o.goalValue = 2;
            });
            ThreeTrees = Goal<BigTreeObjective>("Keep Three Trees", "ObjectiveKeepTrees", o => o.goalValue = 3);
            HealthLost = Goal<HealthLostObjective>("Health Lost", "ObjectiveHealthLost", o => o.requirements = new[] { StoreFood });
            Objective[] settlersGoals = { StoreFood, StoreSeeds, StoreFiber, SkilledFarmers };
            foreach (Objective goal in settlersGoals)
            {
                goal.requiredToWin = true;
            }
            Settlers = NewScenario("Settlers", "103", 3, Ivo, false, settlersGoals.Concat(new[] { ThreeTrees, HealthLost }).ToArray(),
                s => s.fixedTeam = new[] { Ivo, Hana, Villagers[0] });

            Castaways = NewScenario("Castaways", "104", 5, Jon, false, new[] { NobodyDies }, s => s.fixedTeam = new[] { Gus, Villagers[1], Villagers[2] });

            PlaceDwelling = Goal<BuildingPlacedObjective>("Place a Dwelling", "ObjectivePlaceDwelling", o => o.buildingPrefab = Buildings["Dwelling"]);
            FinishDwelling = Goal<BuildingFinishedObjective>("Finish a Dwelling", "ObjectiveFinishDwelling", o =>
            {
                o.buildingPrefab = Buildings["Dwelling"];
                o.goalValue = 1;
                o.requiredToWin = true;
                o.requirements = new[] { PlaceDwelling };
            });
            FinishThatch = Goal<BuildingOfConstProcFinishedObjective>("Finish Timber and Thatch", "ObjectiveFinishThatch", o =>
            {
                o.constProc = Processes["Timber and Thatch"];
                o.requirements = new[] { PlaceDwelling };
            });
            Builders = NewScenario("Builders", "1234", 5, Kai, true, new[] { PlaceDwelling, FinishDwelling, FinishThatch }, null);

            Scenarios = new[] { FirstLanding, HardTimes, Settlers, Castaways, Builders };
        }

        private static T Goal<T>(string name, string textKey, Action<T> set) where T : Objective
        {
            return Scenes.Prefab<T>(name, o =>
            {
                o.textKey = textKey;
                set(o);
            });
        }

        private static Scenario NewScenario(string name, string seed, int timeLimit, Villager unlocked, bool demo, Objective[] objectives, Action<Scenario> set)
        {
            ObjectiveList list = Scenes.Prefab<ObjectiveList>(name + " Objectives", l => l.objectives = objectives);
            LevelData level = Scenes.Prefab<LevelData>(name + " Level", l =>
            {
                l.mapGenerator = MapGenerator;
                l.customSize = 24;
                l.raft2SpotsPrefab = Raft2SpotsPrefab;
                l.raft3SpotsPrefab = Raft3SpotsPrefab;
                l.predefinedArrivalDatas = new[] { new LevelData.PredefinedArrivalData { turn = 0, generatePath = true } };
                l.objectiveList = list;
            });
            return Scenes.Prefab<Scenario>(name, s =>
            {
                s.playableInDemo = demo;
                s.unlockedVillager = unlocked;
                s.timeLimit = timeLimit;
                s.mapPreview = Blank;
                s.levelData = level;
                s.seed = seed;
                set?.Invoke(s);
            });
        }

        /// <summary>The campaign menu's two places: the scenario list, and the team selection beside it.</summary>
        public static void CampaignMenu(CampaignNewGameMenu menu)
        {
            menu.size1 = 900;
            menu.size2 = 1400;
            menu.pos1 = 0;
            menu.pos2 = -900;
            menu.slideDuration = 0.4f;
            // The full-version dialog waits, closed, until the demo refuses a scenario.
            GameObject dialog = new GameObject("Play Full Version Dialog");
            dialog.transform.SetParent(menu.transform, false);
            dialog.SetActive(false);
            menu.playFullVersionDialog = dialog.AddComponent<FadingUI>();
            // The team panel that the menu slides to, with its own character details; its start button starts the scenario.
            menu.teamSelectionPanel = Scenes.Parts<TeamSelectionPanel>(menu, 1)[0];
            menu.teamSelectionPanel.selectedCharacterDetails = Scenes.Parts<CharacterDetails>(menu.teamSelectionPanel, 1)[0];
            TeamPanel(menu.teamSelectionPanel, menu.StartNewGame);
        }

        /// <summary>The objectives window's two lists, active objectives and completed ones, each its own child.</summary>
        public static void ObjectivesWindow(ObjectivesWindow window)
        {
            window.activeObjectivesList = UiObject("Active Objectives", window.transform).transform;
            window.completedObjectivesList = UiObject("Completed Objectives", window.transform).transform;
            window.shortcut = "ObjectivesWindow";
        }
    }
}

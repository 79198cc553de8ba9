/*
 * Plays campaign scenarios end to end, from the title through the campaign new-game menu, and
 * checks the results. Each test calls Setup.Title first, starts a scenario by its list index with
 * Play.NewScenario, drives turns and harvests, and reads the outcome in three places: the
 * objectives window's active and completed lists as rendered text, the victory or game-over panel,
 * and the campaign save loaded back through SaveController or held by CampaignManager. The helpers
 * share no state of their own; Window and Items look up live scene objects on every call, so they
 * only work once the matching scene or level is loaded.
 */
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Save;
using Jalmeria.UI;
using Jalmeria.UI.Window;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Jobs 2 and 17: campaign scenarios from the campaign menu, their objectives and the objectives window.</summary>
    public class CampaignTests
    {
        /// <summary>
        /// Looked up again on every read through the current village instance, so it only means
        /// something after a scenario has landed.
        /// </summary>
        private static ObjectivesWindow Window => Village.Village.Instance.objectivesWindow;

        /// <summary>The lines of one of the objectives window's lists, as shown.</summary>
        private static string[] Lines(Transform list)
        {
            // Passing true includes inactive Text objects too. The strings come back in hierarchy
            // order, which is the order the asserted arrays are written in.
            return list.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
        }

        /// <summary>The villager harvests the entity of that name nearest the island's centre, through its details panel.</summary>
        private static void Harvest(string villager, string entity)
        {
            // The harvest call takes only a position, so the villager doing the work is whichever
            // one was selected just before.
            Play.SelectVillager(villager);
            Play.HarvestFromPanel(Play.FindOnMap(entity).positionOnMap);
        }

        /// <summary>The cancel key pressed for a frame.</summary>
        private static void Cancel()
        {
            // The key is held for exactly one frame and released for another, so each call is seen
            // as a single press and a later Cancel can register again.
            Input.SetKey(KeyCode.Escape, true);
            Engine.PlayFrame();
            Input.SetKey(KeyCode.Escape, false);
            Engine.PlayFrame();
        }

        /// <summary>
        /// Inactive items are skipped. The tests index the result with the same number they pass to
        /// Play.NewScenario.
        /// </summary>
        private static ScenarioListItem[] Items()
        {
            return Scenes.Find<CampaignNewGameMenu>().scenarioList.GetComponentsInChildren<ScenarioListItem>();
        }

        /// <summary>The end-turn button on the deadline's eve: no new day comes, the panel that ends the scenario opens.</summary>
        private static void EndLastTurn(GameObject panel)
        {
            // The confirmation is needed before the turn actually ends. PlayUntil then waits, up
            // to its 20000 limit, for the given panel to appear.
            Scenes.Find<EndTurnButton>().TryEndTurn();
            Play.Confirm();
            Assert.True(Engine.PlayUntil(() => panel.activeSelf, 20000));
            // The displayed turn still reads 2 after the callers' two earlier end turns, which
            // proves no new day began.
            Assert.Equal(2, Village.Village.Instance.levelMap.calendar.DisplayTurn);
        }

        [Fact]
        public void AScenarioStartedFromTheMenuIsWonShowsItsVictoryPanelAndIsClearedInTheCampaignSave()
        {
            // Index 0 is First Landing: a 24-cell map with three villagers and a single objective,
            // shown in an already open window.
            Setup.Title();
            Assert.True(Play.NewScenario(0));

            Assert.Same(Content.FirstLanding.levelData, LevelController.Instance.currentLevelData);
            Assert.Equal(24, Village.Village.Instance.levelMap.size);
            Assert.Equal(new[] { "Ada", "Bram", "Cleo" }, Village.Village.Instance.Villagers.Select(v => v.name).ToArray());
            Assert.True(Window.gameObject.activeSelf);
            Assert.Equal(new[] { "End the first day" }, Lines(Window.activeObjectivesList));

            // One end turn completes the only objective, so the scenario is won straight away.
            Play.EndTurn();

            ScenarioVictoryPanel panel = Scenes.Find<ScenarioVictoryPanel>();
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("UnlockedCharacter", panel.unlockedCharacterTitle.Key);
            Assert.Equal(new[] { "End the first day" }, Lines(Window.completedObjectivesList));
            // Each read loads the save from disk. Only the won scenario is marked cleared;
            // Settlers stays uncleared.
            Assert.True(SaveController.LoadCampaignSaveData().GetScenarioData("First Landing").cleared);
            Assert.False(SaveController.LoadCampaignSaveData().GetScenarioData("Settlers").cleared);
            // This scenario keeps its objectives in sight.
            Cancel();
            Assert.True(Window.gameObject.activeSelf);
        }

        [Fact]
        public void TheClearedStateIsKeptInTheCampaignSaveAndUnlocksTheNextScenarioAndItsVillager()
        {
            Setup.Title();
            // While scenario 1 is locked the menu refuses it, and the villager it unlocks is not
            // yet available.
            Assert.False(Play.NewScenario(1));
            Assert.True(Items()[1].Locked);
            Assert.DoesNotContain(Content.Gus, CampaignManager.Instance.GetUnlockedVillagers());
            Assert.True(Play.NewScenario(0));
            Play.EndTurn();
            LevelController.Instance.ReturnToMainMenu(false);
            // The main menu only exists once the scene has loaded; the extra frame lets the
            // campaign menu become active before it is checked.
            Assert.True(Engine.PlayUntil(() => MainMenuController.Instance != null));
            Engine.PlayFrame();
            Assert.True(Scenes.Find<CampaignNewGameMenu>().gameObject.activeSelf);

            // A new run reads the campaign save file.
            Scenes.Start();
            ScenarioListItem[] items = Items();
            // After the rerun, the checkmark marks the cleared scenario, and the next one is
            // unlocked with the selection arrow on it.
            Assert.True(items[0].checkmark.gameObject.activeSelf);
            Assert.False(items[1].Locked);
            Assert.True(items[1].selectionArrow.gameObject.activeSelf);
            Assert.Contains(Content.Gus, CampaignManager.Instance.GetUnlockedVillagers());

            // Hard Times, once unlocked, goes through the team selection; surviving to its deadline wins it.
            Assert.True(Play.NewScenario(1));
            Assert.Equal(new[] { "Ada", "Bram", "Cleo" }, Village.Village.Instance.Villagers.Select(v => v.name).ToArray());
            Play.EndTurn();
            Play.EndTurn();
            Assert.False(Scenes.Find<ScenarioVictoryPanel>().gameObject.activeSelf);
            // Surviving to the deadline wins here, so the victory panel opens and the game-over
            // panel does not.
            EndLastTurn(Scenes.Find<ScenarioVictoryPanel>().gameObject);
            Assert.False(Scenes.Find<GameOver>().gameObject.activeSelf);
            Assert.True(SaveController.LoadCampaignSaveData().GetScenarioData("Hard Times").cleared);
        }

        [Fact]
        public void CountsShowInTheWindowAndACompletedObjectiveRevealsTheOnesThatRequireIt()
        {
            Setup.Title();
            Assert.True(Play.NewScenario(2));
            // Every counted objective shows its progress as (current/target).
            Assert.Equal(new[] { "Store food (0/6)", "Store berry bush seeds (0/2)", "Store fiber (0/3)", "Train farmers (0/2)" },
                Lines(Window.activeObjectivesList));
            // Reached when revealed: completed at once.
            Assert.Equal(new[] { "Keep big trees standing (3/3)" }, Lines(Window.completedObjectivesList));

            // The window is closed before harvesting.
            Window.CloseWindow();
            Harvest("Ada", "Berry Bush");
            // One berry-bush harvest adds 3 food, so two harvests take food from 0 to 3 to 6.
            Assert.Contains("Store food (3/6)", Lines(Window.activeObjectivesList));
            Harvest("Ada", "Berry Bush");

            // Finishing food and seeds moves them to the completed list in the order they
            // finished. The objective they gate is appended to the active list, and the
            // new-objectives badge counts it as 1.
            Assert.Equal(new[] { "Keep big trees standing (3/3)", "Store food (6/6)", "Store berry bush seeds (2/2)" }, Lines(Window.completedObjectivesList));
            Assert.Equal(new[] { "Store fiber (0/3)", "Train farmers (0/2)", "A villager loses health" }, Lines(Window.activeObjectivesList));
            Assert.Equal("1", Window.newObjectivesNumber.numberText.text);
            Window.OpenWindow();
            // Opening the window clears the new-objectives badge.
            Assert.False(Window.newObjectivesNumber.gameObject.activeSelf);
            Cancel();
            // Unlike scenario 0, Cancel closes the window here.
            Assert.False(Window.gameObject.activeSelf);
        }

        [Fact]
        public void StockObjectivesCountTheirItemTheirCategoryOrAllFood()
        {
            Setup.Title();
            Assert.True(Play.NewScenario(2));
            Harvest("Ada", "Berry Bush");
            Harvest("Ada", "Reeds");

            // Worked example: one berry bush gives 3 food and 1 seed, and the reeds give 2 fiber
            // but no food. The fiber objective reaches 2/3 and the food objective stays at 3/6.
            Assert.Equal(new[] { "Store food (3/6)", "Store berry bush seeds (1/2)", "Store fiber (2/3)", "Train farmers (0/2)" },
                Lines(Window.activeObjectivesList));
        }

        [Fact]
        public void ASkillObjectiveCountsTheVillagersWhoReachTheLevel()
        {
            Setup.Title();
            Assert.True(Play.NewScenario(2));
            // Ivo reaches the level from one reeds harvest, but Ada does not from one berry bush.
            // The count rises only when a second villager, Hana, gets there.
            Harvest("Ivo", "Reeds");
            Assert.Contains("Train farmers (1/2)", Lines(Window.activeObjectivesList));
            Harvest("Ada", "Berry Bush");
            Assert.Contains("Train farmers (1/2)", Lines(Window.activeObjectivesList));
            Harvest("Hana", "Berry Bush");
            Assert.Contains("Train farmers (2/2)", Lines(Window.completedObjectivesList));
        }

        [Fact]
        public void BuildingObjectivesCompleteWhenTheSiteIsPlacedAndWhenTheBuildingStands()
        {
            Setup.Title();
            Assert.True(Play.NewScenario(4));
            // Scenario 4 starts with a single objective.
            Assert.Equal(new[] { "Place a dwelling" }, Lines(Window.activeObjectivesList));
            // Materials are brought in advance so the site can be placed and built with no
            // gathering.
            Play.Bring("Oak Log", 20);
            Play.Bring("Reed Fiber", 20);

            Building.Building site = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);
            Assert.Equal(new[] { "Place a dwelling" }, Lines(Window.completedObjectivesList));
            // Placing the site completes the first objective and reveals the two finishing
            // objectives, which stay active while the building is under construction.
            Assert.Equal(new[] { "Finish a dwelling", "Finish a building of timber and thatch" }, Lines(Window.activeObjectivesList));
            // The Where filter is evaluated lazily before each villager, so the loop stops as soon
            // as the site stops being built, and later villagers never work on it.
            foreach (string villager in new[] { "Ada", "Bram", "Cleo" }.Where(v => site.IsBeingBuilt()))
            {
                Assert.Equal(new[] { "Finish a dwelling", "Finish a building of timber and thatch" }, Lines(Window.activeObjectivesList));
                Play.WorkOnSite(site, villager);
            }

            Assert.False(site.IsBeingBuilt());
            Assert.Equal(new[] { "Place a dwelling", "Finish a dwelling", "Finish a building of timber and thatch" }, Lines(Window.completedObjectivesList));
            // With every objective done the scenario is won, and the victory panel opens.
            Assert.True(Scenes.Find<ScenarioVictoryPanel>().gameObject.activeSelf);
        }

        [Fact]
        public void ADeathLosesAScenarioWhoseObjectiveForbidsIt()
        {
            Setup.Title();
            // In scenario 3 a villager dies at the first end turn, which ends the game.
            Assert.True(Play.NewScenario(3));
            Play.EndTurn();

            GameOver gameOver = Scenes.Find<GameOver>();
            Assert.True(gameOver.gameObject.activeSelf);
            Assert.Equal("A villager died.", gameOver.messageText.text);
            Assert.Equal(new[] { "Nobody dies" }, Lines(Window.completedObjectivesList));
            // The clear state is read from the campaign manager in memory, not from the save file.
            Assert.False(CampaignManager.Instance.GetScenarioData(Content.Castaways).cleared);
        }

        [Fact]
        public void MissingTheDeadlineOfAScenarioWithGoalsLosesIt()
        {
            Setup.Title();
            Assert.True(Play.NewScenario(2));
            Play.EndTurn();
            Play.EndTurn();
            // The first two end turns pass without a loss; only the turn at the deadline triggers
            // it.
            Assert.False(Scenes.Find<GameOver>().gameObject.activeSelf);
            EndLastTurn(Scenes.Find<GameOver>().gameObject);

            Assert.Equal("You ran out of time.", Scenes.Find<GameOver>().messageText.text);
            Assert.False(Scenes.Find<ScenarioVictoryPanel>().gameObject.activeSelf);
            Assert.False(CampaignManager.Instance.GetScenarioData(Content.Settlers).cleared);
        }

        [Fact]
        public void TheDemoRefusesAScenarioNotPlayableInTheDemo()
        {
            Setup.Title();
            // The demo flag is set after the title has loaded, so only the menu's later checks see
            // it.
            GlobalControl.Instance.demo = true;
            CampaignNewGameMenu menu = Scenes.Find<CampaignNewGameMenu>();

            Assert.False(Play.NewScenario(2));
            // The refusal opens the full-version dialog instead of starting the level.
            Assert.True(menu.playFullVersionDialog.gameObject.activeSelf);
            Engine.PlayFrames(100);
            // A hundred frames later the main menu is still loaded, so no level has started.
            Assert.NotNull(MainMenuController.Instance);

            // Scenario 0 stays playable in the demo.
            Assert.True(Play.NewScenario(0));
            Assert.Same(Content.FirstLanding.levelData, LevelController.Instance.currentLevelData);
        }
    }
}

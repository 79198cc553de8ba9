/*
 * Checks saving, loading, overwriting, quick saves and deleting through the save list panel and
 * SaveController. Most tests save a game, go back with Scenes.Start, open the list and load an
 * entry. They then compare the turn, text reports or the village state with what was saved.
 * SaveDir and Turn read the save folder and the loaded calendar at the moment they are used.
 */
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Save;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.SaveLoad;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 13: save, load and delete games.</summary>
    public class SaveTests
    {
        /// <summary>
        /// The folder whose file count the overwrite and delete tests check.
        /// </summary>
        private static string SaveDir => Path.Combine(Setup.DataPath, SaveController.SAVE_DIR_PATH);

        /// <summary>
        /// Read live, so after a load it gives the loaded game's turn.
        /// </summary>
        private static int Turn => Village.Village.Instance.levelMap.calendar.turn;

        /// <summary>
        /// The shown names in the order the list shows them, newest first.
        /// </summary>
        private static string[] Names(SavedGamePreview[] previews)
        {
            return previews.Select(p => p.saveNameText.text).ToArray();
        }

        [Fact]
        public void TheEscapeMenusLoadButtonOpensTheSaveListAndCancelThereReturnsToTheMenu()
        {
            Setup.Survival();
            EscMenu menu = Play.OpenEscMenu();
            // A pointer event with no event system is built to click the load button the way a
            // mouse would.
            menu.loadButton.GetComponent<UnityEngine.UI.Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            Engine.PlayFrames(20);
            GameObject list = Scenes.Find<SaveListPanel>().gameObject;
            Assert.True(list.activeSelf);
            Assert.False(menu.gameObject.activeSelf);

            // Escape from the open list hides it and brings the menu back.
            Play.PressKey(KeyCode.Escape);
            Engine.PlayFrames(20);

            Assert.False(list.activeSelf);
            Assert.True(menu.gameObject.activeSelf);
        }

        [Fact]
        public void ASavedGameLoadsBackTheSameFromTheLoadPanel()
        {
            Setup.Survival("1234");
            Play.SelectVillager("Ada");
            Play.GiveTool("Stone Axe");
            Assert.NotNull(Play.StandingBuilding("Warehouse"));
            Play.Bring("Berries", 5);
            Play.EndTurn();
            int turn = Turn;
            // The island and village reports are kept as text, so the whole world state can be
            // compared after the load with a single equality check.
            string island = Report.Island();
            string village = Report.Village();
            Assert.Contains("Building: Warehouse", village);
            Assert.Contains("Oak Log", village);
            Play.SaveNewGame("My village");

            // Leaves the running game, so the load below builds the village again from the save
            // file.
            Scenes.Start();
            SavedGamePreview[] previews = Play.OpenSaveList();
            Assert.Equal(new[] { "My village" }, Names(previews));
            Play.LoadSave(previews[0]);

            Assert.Equal(turn, Turn);
            Assert.Equal("1234", GlobalControl.Instance.seed);
            Assert.Equal(island, Report.Island());
            Assert.Equal(village, Report.Village());
            Village.Villager ada = Village.Village.Instance.Villagers[0];
            // The tool is checked by its instantiated name, which carries the "(Clone)" suffix.
            Assert.Equal("Stone Axe(Clone)", ada.EquippedTool.name);
            // The villagers' skills and modifiers are the game's own, not copies of them.
            Assert.Same(Content.Skills["Woodcutting"], ada.knownSkills[0].skill);
            Assert.All(ada.modifiers, m => Assert.Contains(m, Content.Modifiers.Values));
            // The warehouse holds the loaded stock itself.
            Building.Warehouse warehouse = Village.Village.Instance.Warehouses.Single();
            // Both sides are sorted by name, so the stock the village reports must match exactly
            // the items in the warehouse slots.
            Assert.Equal(Village.Village.Instance.GetItemInstances().Select(i => i.GetComponent<Map.ItemOnMap>()).OrderBy(i => i.name),
                warehouse.storageSlots.Select(slot => slot.itemOnMap).Where(i => i != null).OrderBy(i => i.name));
            // One more turn must run normally after the load.
            Play.EndTurn();
            Assert.Equal(turn + 1, Turn);
        }

        [Fact]
        public void TheListShowsEachSaveOnceNewestFirstAndAnOverwriteKeepsItsName()
        {
            Setup.Survival();
            Play.SaveNewGame("First");
            Play.EndTurn();
            Play.SaveNewGame("Second");

            SavedGamePreview[] previews = Play.OpenSaveList();
            // "First" was saved on turn 0 and "Second" on turn 1, and the day shown is the turn
            // plus one.
            Assert.Equal(new[] { "Second", "First" }, Names(previews));
            Assert.Equal(new[] { "Day 2", "Day 1" }, previews.Select(p => p.dayNumberText.text).ToArray());
            Assert.All(previews, p => Assert.NotNull(p.previewImage.sprite));
            Play.CloseSaveList();
            Play.EndTurn();
            previews = Play.OpenSaveList();
            Assert.Equal(2, previews.Length);

            // previews[1] is "First", the older entry. It is overwritten with the day 3 game, and
            // the confirm closes the panel.
            previews[1].SaveGame();
            Play.Confirm();
            Engine.PlayFrames(30);
            Assert.False(Scenes.Find<SaveListPanel>().gameObject.activeSelf);
            previews = Play.OpenSaveList();
            // The overwritten save keeps its name and becomes the newest.
            Assert.Equal(new[] { "First", "Second" }, Names(previews));
            Assert.Equal("Day 3", previews[0].dayNumberText.text);
            // Two saves give six files, three for each save, as the delete test also counts.
            Assert.Equal(6, Directory.GetFiles(SaveDir).Length);
        }

        [Fact]
        public void LoadingAsksFirstInAGameOrUnderAnotherVersion()
        {
            Setup.Survival();
            Play.SaveNewGame("Start");
            Play.EndTurn();
            ConfirmDialog dialog = DialogManager.Instance.confirmDialog;

            // Loading from inside a running game asks first, and a cancel leaves the game at turn
            // 1.
            Play.OpenSaveList()[0].LoadGame();
            Assert.Equal("LoadWarningMessage", dialog.messageText.Key);
            dialog.OnCancel();
            Engine.PlayFrames(10);
            Assert.Equal(1, Turn);

            // LoadSave gets past the question and restores the save made at turn 0.
            Play.LoadSave(Play.OpenSaveList()[0]);
            Assert.Equal(0, Turn);

            Scenes.Start();
            // The version is set to a value the test expects to differ from the one the save
            // holds, so loading warns about the version instead.
            GlobalControl.Instance.gameVersion = "2.0";
            Play.OpenSaveList()[0].LoadGame();
            Assert.Equal("DifferentGameVersionWarning", DialogManager.Instance.confirmDialog.messageText.Key);
        }

        [Fact]
        public void QuickLoadLoadsTheNewestSave()
        {
            Setup.Survival();
            Play.EndTurn();
            Play.SaveNewGame("Older");
            Play.EndTurn();
            Play.SaveNewGame("Newer");
            Play.EndTurn();

            // The saves were made at turns 1 and 2 and the game is now at turn 3, so turn 2 shows
            // that the newest save was used.
            Play.QuickLoad();

            Assert.Equal(2, Turn);
        }

        [Fact]
        public void TheFirstQuickSaveOnAFreshInstallIsMadeAndTheNextTakesItsPlace()
        {
            Setup.Survival();
            // Two quick saves under the same name, each followed by a frame, leave a single entry
            // holding the later day.
            SaveController.CreateNewSave(SaveController.SaveType.QuickSave, "Quick");
            Engine.PlayFrame();
            Play.EndTurn();
            SaveController.CreateNewSave(SaveController.SaveType.QuickSave, "Quick");
            Engine.PlayFrame();

            SavedGamePreview[] previews = Play.OpenSaveList();
            Assert.Equal(new[] { "Quick" }, Names(previews));
            Assert.Equal("Day 2", previews[0].dayNumberText.text);
        }

        [Fact]
        public void ASaveWhoseStockAlreadyHoldsTheWinningOreIsWonOnceLoaded()
        {
            Setup.Survival();
            // Ten malachite ore are in stock when the game is saved. Loading the save must show
            // the victory panel without any further action.
            Play.Bring("Malachite Ore", 10);
            Play.SaveNewGame("Ore");

            Scenes.Start();
            Play.LoadSave(Play.OpenSaveList()[0]);

            Assert.True(Scenes.Find<SurvivalVictoryPanel>().gameObject.activeSelf);
        }

        [Fact]
        public void ALoadedScenarioKeepsTheObjectivesCompletedBeforeItsSave()
        {
            Setup.Title();
            // NewScenario reports whether the scenario started, and placing a dwelling site
            // completes its objective before the save.
            Assert.True(Play.NewScenario(4));
            Play.Bring("Oak Log", 20);
            Play.Bring("Reed Fiber", 20);
            Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);
            Play.SaveNewGame("Builders");

            Scenes.Start();
            Play.LoadSave(Play.OpenSaveList()[0]);

            Objectives.ObjectiveManager objectives = Village.Village.Instance.objectiveManager;
            Assert.True(objectives.IsCompleted(Content.PlaceDwelling));
            // The loaded manager must hold one child for each objective in the level data, no more
            // and no fewer.
            Assert.Equal(Content.Builders.levelData.objectiveList.objectives.Length, objectives.transform.childCount);
        }

        [Fact]
        public void DeleteRemovesTheSaveFilesAndItsEntryOnceConfirmed()
        {
            Setup.Survival();
            Play.SaveNewGame("Kept");
            Play.SaveNewGame("Deleted");
            SavedGamePreview[] previews = Play.OpenSaveList();

            // previews[0] is "Deleted", the newest. The files stay until the dialog is confirmed.
            previews[0].OnDeleteButtonClicked();
            Assert.Equal(6, Directory.GetFiles(SaveDir).Length);
            Play.Confirm();
            Engine.PlayFrame();

            Assert.Equal(3, Directory.GetFiles(SaveDir).Length);
            // Inactive previews are included, so a hidden leftover entry would still fail the
            // check.
            Assert.Equal(new[] { "Kept" }, Names(Scenes.Find<SaveListPanel>().previewList.GetComponentsInChildren<SavedGamePreview>(true)));
            Play.CloseSaveList();
            Assert.Equal(new[] { "Kept" }, Names(Play.OpenSaveList()));
        }

        [Fact]
        public void ADamagedSaveIsRefusedWithAnError()
        {
            Setup.Survival();
            Play.SaveNewGame("Damaged");
            string data = Directory.GetFiles(SaveDir, "*" + SaveController.SAVE_DATA_EXTENSION).Single();
            byte[] bytes = File.ReadAllBytes(data);
            // Only the first half of the data file's bytes is kept. Single fails unless exactly
            // one file has that extension.
            File.WriteAllBytes(data, bytes.Take(bytes.Length / 2).ToArray());

            Scenes.Start();
            Play.OpenSaveList()[0].LoadGame();
            Engine.PlayFrames(300);

            // After the refusal, the error shows, the village does not run, the loading screen is
            // gone and the UI takes input again.
            Assert.True(DialogManager.Instance.errorDialog.gameObject.activeSelf);
            Assert.False(Village.Village.Instance.run);
            Assert.False(LoadingManager.Instance.loadingScreen.gameObject.activeSelf);
            Assert.True(InteractionManager.Instance.UIInteractionPermitted);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ADemoHidesTheSaveAndLoadButtons(bool demo)
        {
            Setup.Title();
            // The flag is set on the title screen before the game starts, and the save and load
            // buttons are expected to show only when it is false.
            GlobalControl.Instance.demo = demo;
            Play.NewSurvivalGame("1234");

            EscMenu menu = Play.OpenEscMenu();
            Assert.Equal(!demo, menu.saveButton.activeSelf);
            Assert.Equal(!demo, menu.loadButton.activeSelf);
        }
    }
}

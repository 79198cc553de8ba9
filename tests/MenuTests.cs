/*
 * Drives the menus and dialogs through the test harness, checking what each one shows and which
 * scene is left running. Setup loads a title or survival scene, Play presses keys and clicks
 * answers, and Engine advances frames. Most steps play a run of frames after acting, because
 * panels fade out and scenes load over several frames before their active state or instance
 * changes. Several tests press a key twice, or again after answering, to check that a dialog takes
 * only one answer. Each test starts from its own Setup call, so no state carries from one test to
 * the next.
 */
using Jalmeria.Example;
using Jalmeria.Localization;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Walks one session through the escape menu, quitting, the error dialog and the quit
        /// confirmation, then checks the credits, manual and link opener on the title screen; each
        /// step relies on the scene the previous one left.
        /// </summary>
        [Fact]
        public void MenusAndDialogsDoWhatTheirButtonsSay()
        {
            Setup.Survival();
            // The Menu key opens the escape menu, and closes it again.
            Play.PressKey(KeyCode.Escape);
            EscMenu menu = Scenes.Find<EscMenu>();
            Assert.True(menu.gameObject.activeSelf);
            Play.PressKey(KeyCode.Escape);
            // Closing fades the menu out, so 20 frames pass before it is checked inactive; the
            // open check just above needs no frames.
            Engine.PlayFrames(20);
            Assert.False(menu.gameObject.activeSelf);

            LevelController.Instance.ExitGame();
            // The quit request is only recorded in QuitRequested, so the run goes on to the next
            // steps.
            Assert.True(Application.QuitRequested);

            ErrorDialog error = DialogManager.Instance.errorDialog;
            // The first argument is a localization key and is shown translated; the second is
            // shown as given.
            error.Open("ErrorSavingData", "at Save()");
            Engine.PlayFrames(10);
            Assert.Equal(("An error occurred while saving the game.", "at Save()"), (error.messageText.GetComponent<Text>().text, error.stackTraceText.text));
            error.OnClose();
            Engine.PlayFrames(20);
            Assert.False(error.gameObject.activeSelf);

            Play.OpenEscMenu();
            // Without an argument, returning to the menu first asks for confirmation, whose
            // translated question is read after 10 frames.
            LevelController.Instance.ReturnToMainMenu();
            Engine.PlayFrames(10);
            Assert.Equal("Quit without saving?", DialogManager.Instance.confirmDialog.messageText.GetComponent<Text>().text);
            Play.Confirm();
            // Loading the title takes many frames, so the wait is bounded at 1000 and its success
            // is asserted; after that, the survival scene's Village must be gone.
            Assert.True(Engine.PlayUntil(() => MainMenuController.Instance != null, 1000));
            Assert.True(Village.Village.Instance == null);

            CreditsPanel credits = Scenes.Find<CreditsPanel>();
            credits.gameObject.SetActive(true);
            // Unlike the escape menu, the credits panel is checked inactive right after the key,
            // with no frames played.
            Play.PressKey(KeyCode.Escape);
            Assert.False(credits.gameObject.activeSelf);

            TutorialManual manual = Scenes.Find<TutorialManual>();
            manual.gameObject.SetActive(true);
            // One step forward from the first page gives the second of three, in both the counter
            // and the page text.
            manual.IncrementPageNumber();
            Assert.Equal("2 / 3", manual.pageNumbers.text);
            Assert.Equal("Spend each villager's hours on harvesting, building and crafting.", manual.pageText.GetComponent<Text>().text);

            // The opened link is recorded in OpenedUrls, so this single call leaves exactly one
            // entry.
            Scenes.Find<URLOpener>().OpenURL("https://example.com/jalmeria");
            Assert.Equal(new[] { "https://example.com/jalmeria" }, Application.OpenedUrls);
        }

        /// <summary>
        /// Covers the four ways to answer the quit question: by key or by button, to confirm or to
        /// cancel. Among the keys, Return confirms and Escape cancels.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void QuitDialogLeavesOnConfirmAndStaysOnCancel(bool byKey, bool confirm)
        {
            Setup.Survival();
            LevelController.Instance.ReturnToMainMenu();
            Engine.PlayFrames(10);
            if (byKey)
            {
                Play.PressKey(confirm ? KeyCode.Return : KeyCode.Escape);
            }
            else if (confirm)
            {
                Play.Confirm();
            }
            else
            {
                Play.Cancel();
            }
            // Once answered, the dialog takes no second answer from the keys.
            Play.PressKey(KeyCode.Return);
            // The wait is bounded at 100 frames and not asserted, because after a cancel the title
            // never loads; the outcome is judged by whether MainMenuController or Village exists.
            Engine.PlayUntil(() => MainMenuController.Instance != null, 100);
            Assert.Equal(confirm, MainMenuController.Instance != null);
            Assert.Equal(!confirm, Village.Village.Instance != null);
            Assert.False(DialogManager.Instance.confirmDialog.gameObject.activeSelf);
        }

        /// <summary>
        /// Return and Escape both close the info dialog; pressing the key twice checks that the
        /// callback given to Open runs once.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.Return)]
        [InlineData(KeyCode.Escape)]
        public void InfoDialogClosesOnEitherKeyAndAnswersOnce(KeyCode key)
        {
            Setup.Title();
            int closed = 0;
            InfoDialog info = DialogManager.Instance.infoDialog;
            // The lambda counts its calls, so a second close from the repeated key would leave 2.
            info.Open("ErrorLoadingData", () => closed++);
            Engine.PlayFrames(10);
            Assert.True(info.gameObject.activeSelf);
            Play.PressKey(key);
            Play.PressKey(key);
            Engine.PlayFrames(20);
            Assert.Equal(1, closed);
            Assert.False(info.gameObject.activeSelf);
        }

        [Fact]
        public void ReturningToTheTitleWhileItemsFlyLogsTheirLandingErrorAndTheTitleRuns()
        {
            Setup.Survival();
            // A harvest is started, then only two frames play, so what it set moving is still
            // under way when the level is left without confirmation (the false argument).
            HarvestDetailsPanel panel = Play.OpenHarvestDetails(Play.FindOnMap("Berry Bush").positionOnMap);
            panel.HarvestIfPossible();
            Engine.PlayFrames(2);

            // Setup.Errors runs the block and returns the errors logged during it; at least one is
            // required, and the title must still have its survival menu afterwards.
            string[] errors = Setup.Errors(() =>
            {
                LevelController.Instance.ReturnToMainMenu(false);
                Assert.True(Engine.PlayUntil(() => MainMenuController.Instance != null, 1000));
                // 200 more frames give the interrupted landings time to fail while the title is
                // running.
                Engine.PlayFrames(200);
            });

            Assert.NotEmpty(errors);
            Assert.NotNull(Scenes.Find<SurvivalMenu>());
        }

        [Fact]
        public void ManualPagesStayWithinTheBook()
        {
            Setup.Title();
            TutorialManual manual = Scenes.Find<TutorialManual>();
            manual.gameObject.SetActive(true);
            // The page index is zero-based while the counter text is one-based; each button's
            // interactable state follows the bounds.
            Assert.Equal((0, "1 / 3", false, true), (manual.CurrentPageNumber, manual.pageNumbers.text, manual.previousButton.interactable, manual.nextButton.interactable));
            // Going back from the first page stays on it.
            manual.DecrementPageNumber();
            Assert.Equal((0, "1 / 3"), (manual.CurrentPageNumber, manual.pageNumbers.text));
            // Three steps from the first of three pages would pass the end; the index stops at 2
            // and the next button turns off.
            for (int i = 0; i < 3; i++)
            {
                manual.IncrementPageNumber();
            }
            Assert.Equal((2, "3 / 3", true, false), (manual.CurrentPageNumber, manual.pageNumbers.text, manual.previousButton.interactable, manual.nextButton.interactable));
            // The page's key is checked directly, rather than its translated text.
            Assert.Equal("TutorialPage3", manual.pageText.key);
        }

        [Fact]
        public void VillagerPanelsShowTheirTextAndCloseOnlyAfterTheReadingTime()
        {
            Setup.Survival();
            Village.Villager ada = Village.Village.Instance.Villagers[0];
            VillagerDialogPanel dialog = Scenes.Find<VillagerDialogPanel>();
            VillagerDeathPanel death = Scenes.Find<VillagerDeathPanel>();
            // The dialog is given a key and shows its translation in quotes under the villager's
            // name.
            dialog.SetDialog(ada, "TutorialPage1");
            death.SetData(ada, Village.Village.DeathCause.Starvation);
            Engine.PlayFrames(10);
            Assert.Equal(("Ada says:", "\"Choose your villagers and land them on the island.\""), (dialog.nameText.text, dialog.dialogText.text));
            Assert.Equal("Ada died of hunger in the night.", death.text.text);
            // The death message follows a change of language.
            LocalizationManager.Instance.SelectNextLanguage();
            Assert.Equal("Ada est mort de faim cette nuit.", death.text.text);

            // A click before the reading time is up leaves them open; one after closes them.
            dialog.FadeOutIfNotTooEarly();
            death.FadeOutIfNotTooEarly();
            // After 20 frames the reading time has not yet passed, so both panels are still
            // active.
            Engine.PlayFrames(20);
            Assert.True(dialog.gameObject.activeSelf && death.gameObject.activeSelf);
            // 100 more frames pass the reading time, so the next clicks fade both panels out
            // within 20 frames.
            Engine.PlayFrames(100);
            dialog.FadeOutIfNotTooEarly();
            death.FadeOutIfNotTooEarly();
            Engine.PlayFrames(20);
            Assert.False(dialog.gameObject.activeSelf || death.gameObject.activeSelf);
        }
    }
}

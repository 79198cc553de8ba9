using Jalmeria.Example;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    public class MenuTests
    {
        private static string Message(LocalizedUITextHolder dialog) => dialog.Text;

        [Fact]
        public void MenusAndDialogsDoWhatTheirButtonsSay()
        {
            Setup.Survival();
            // The Menu key opens the escape menu, and closes it again.
            Play.PressKey(KeyCode.Escape);
            EscMenu menu = Scenes.Find<EscMenu>();
            Assert.True(menu.gameObject.activeSelf);
            Play.PressKey(KeyCode.Escape);
            Engine.PlayFrames(20);
            Assert.False(menu.gameObject.activeSelf);

            LevelController.Instance.ExitGame();
            Assert.True(Application.QuitRequested);

            Play.OpenEscMenu();
            LevelController.Instance.ReturnToMainMenu();
            Engine.PlayFrames(10);
            ConfirmDialog dialog = DialogManager.Instance.confirmDialog;
            Assert.Equal("Quit without saving?", dialog.messageText.GetComponent<Text>().text);
            Play.ReturnToTitle();
            Assert.Null(Village.Village.Instance);

            CreditsPanel credits = Scenes.Find<CreditsPanel>();
            credits.gameObject.SetActive(true);
            Play.PressKey(KeyCode.Escape);
            Assert.False(credits.gameObject.activeSelf);

            TutorialManual manual = Scenes.Find<TutorialManual>();
            manual.gameObject.SetActive(true);
            manual.IncrementPageNumber();
            Assert.Equal("2 / 3", manual.pageNumbers.text);
            Assert.Equal("Spend each villager's hours on harvesting, building and crafting.", manual.pageText.GetComponent<Text>().text);

            Scenes.Find<URLOpener>().OpenURL("https://example.com/jalmeria");
            Assert.Equal(new[] { "https://example.com/jalmeria" }, Application.OpenedUrls);
        }
    }
}

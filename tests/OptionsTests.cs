/*
 * Checks the options panel: each control changes the setting it names, the settings outlive a
 * restart, the title applies a saved resolution, and a rebound key replaces the old one. Lines
 * reads a key list as action-and-key strings, so texts can be compared in either language. Restart
 * sets the FMOD VCAs back to full volume before starting the scenes again, so any volume read
 * afterwards can only come from the kept data.
 */
using System.Linq;
using Jalmeria.Audio;
using Jalmeria.Example;
using Jalmeria.Localization;
using Jalmeria.UI;
using Jalmeria.UI.Options;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    public class OptionsTests
    {
        /// <summary>What each line of a key list shows: the action, then its key.</summary>
        private static string[] Lines(Component list)
        {
            return list.GetComponentsInChildren<UsefulKeyPanel>().Select(l => l.actionText.text + " " + l.keyText.text).ToArray();
        }

        /// <summary>A new start of the program on the data kept: the audio device starts at full volume again.</summary>
        private static void Restart()
        {
            // The VCAs are set back to 1 because the audio device outlives the scenes; without
            // this, volumes could seem kept even if they were never reloaded.
            foreach (string vca in new[] { "vca:/Master", "vca:/Music", "vca:/SFX", "vca:/Ambiance" })
            {
                FMODUnity.RuntimeManager.GetVCA(vca).setVolume(1f);
            }
            Scenes.Start();
        }

        [Fact]
        public void EachOptionChangesWhatItNames()
        {
            Setup.Survival();
            OptionsPanel options = Play.OpenOptions();
            Assert.True(options.gameObject.activeSelf);
            // The setup starts at 1920 x 1080, and the next resolution is 1600 x 900.
            Assert.Equal("1920 x 1080", options.resolutionText.text);

            options.SelectNextResolution();
            // 1600 x 900 leaves room for 0.9 of the largest UI: the scale comes down to it, and no higher.
            Assert.Equal((9f, 9), (options.uiScaleSlider.value, PlayerPrefs.GetInt("UIScale")));
            // Asking for 10 after the cap still gives 0.9, since the scale factor is the slider
            // value divided by 10, held to the cap.
            options.uiScaleSlider.value = 10;
            Assert.Equal(0.9f, UIManager.Instance.constantPixelSizeCanvasScalers[0].scaleFactor, 3);
            options.ToggleFullscreen();
            options.uiScaleSlider.value = 8;
            options.masterVolumeSlider.value = 0.25f;
            options.musicVolumeSlider.value = 0.3f;
            options.sfxVolumeSlider.value = 0.4f;
            options.ambianceVolumeSlider.value = 0.6f;
            options.SelectNextLanguage();
            // After the language switch, the rebound action and the untouched end-turn key both
            // read in the new language.
            Play.Rebind(options, "JournalWindow", KeyCode.G);

            // Toggling fullscreen from the start leaves windowed mode.
            Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal("1600 x 900", options.resolutionText.text);
            Assert.False(options.fullscreenCheckmark.activeSelf);
            Assert.Equal(0.8f, UIManager.Instance.constantPixelSizeCanvasScalers[0].scaleFactor, 3);
            Assert.Equal("0.8", options.uiScaleText.text);
            AudioManager audio = AudioManager.Instance;
            // Each slider sets its own bus and no other.
            Assert.Equal(new[] { 0.25f, 0.3f, 0.4f, 0.6f }, new[] { audio.GetMasterVolume(), audio.GetMusicVolume(), audio.GetSFXVolume(), audio.GetAmbianceVolume() });
            Assert.Contains("Journal : G", Lines(options.rebindingMenu));
            Assert.Contains("Finir le tour : Space", Lines(options.rebindingMenu));
            Assert.True(options.gameObject.activeSelf);
        }

        [Fact]
        public void SettingsAreKeptAcrossANewStart()
        {
            Setup.Survival();
            OptionsPanel options = Play.OpenOptions();
            options.SelectPrevResolution();
            options.ToggleFullscreen();
            options.uiScaleSlider.value = 6;
            options.masterVolumeSlider.value = 0.1f;
            options.sfxVolumeSlider.value = 0.2f;
            options.SelectPrevLanguage();
            Play.Rebind(options, "EndTurn", KeyCode.E);

            // Restart reloads the scenes on the kept data, and the title's key list shows the
            // saved language and the rebound key.
            Restart();
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            UsefulKeysPanel keys = Scenes.Find<UsefulKeysPanel>();
            Assert.Equal("Finir le tour : E", Lines(keys)[0]);
            // The previous-language key of the title turns the texts back.
            Play.PressKey(KeyCode.F9);
            Assert.Equal("End turn: E", Lines(keys)[0]);

            Play.NewSurvivalGame("1234");
            // Slider value 6 gives a 0.6 scale, and the never-changed music and ambiance volumes
            // stay at 1.
            Assert.Equal(0.6f, UIManager.Instance.constantPixelSizeCanvasScalers[0].scaleFactor, 3);
            Assert.Equal(new[] { 0.1f, 1f, 0.2f, 1f }, new[] { AudioManager.Instance.GetMasterVolume(), AudioManager.Instance.GetMusicVolume(),
                AudioManager.Instance.GetSFXVolume(), AudioManager.Instance.GetAmbianceVolume() });
            options = Play.OpenOptions();
            Assert.Equal(("1280 x 720", 6f, 0.1f, false), (options.resolutionText.text, options.uiScaleSlider.value, options.masterVolumeSlider.value,
                options.fullscreenCheckmark.activeSelf));
        }

        /// <summary>
        /// A saved width of 1280 is applied as 1280 x 720, while a width of 1000 is not applied and
        /// the title falls back to 1920 x 1080.
        /// </summary>
        [Theory]
        [InlineData(1280, 1280, 720)]
        [InlineData(1000, 1920, 1080)]
        public void TitleAppliesTheSavedResolutionOrTheDefaultWhenInvalid(int savedWidth, int width, int height)
        {
            Setup.Survival();
            // Choosing the previous resolution saves it; then only the saved width is overwritten
            // before the return to the title.
            Play.OpenOptions().SelectPrevResolution();
            PlayerPrefs.SetInt("ResolutionWidth", savedWidth);
            Play.ReturnToTitle();
            Assert.Equal((width, height), (Screen.width, Screen.height));
        }

        [Fact]
        public void AReboundKeyActsInPlaceOfTheOldOne()
        {
            Setup.Survival();
            OptionsPanel options = Play.OpenOptions();
            Play.Rebind(options, "JournalWindow", KeyCode.G);
            // The click that starts the wait is no key: a mouse button is never bound.
            Play.Rebind(options, "StorageWindow", KeyCode.Mouse0);
            // A mouse button is not taken as the key, so the menu keeps waiting.
            Assert.True(options.rebindingMenu.IsWaitingForKey);
            // Cancel, while a key is awaited, is taken as the key and leaves the options open.
            Play.PressKey(KeyCode.Escape);
            Assert.False(options.rebindingMenu.IsWaitingForKey);
            Assert.True(options.gameObject.activeSelf);
            Assert.Equal("Escape", options.rebindingMenu.GetRebindKeyName("StorageWindow"));
            options.GetComponent<FadingUI>().FadeOut();
            // Both panels are faded out so that the key presses after the frames reach the game,
            // not the menus.
            Scenes.Find<EscMenu>().GetComponent<FadingUI>().FadeOut();
            Engine.PlayFrames(20);

            // J no longer opens the journal; G does.
            Play.PressKey(KeyCode.J);
            Assert.False(UIManager.Instance.journalWindow.gameObject.activeSelf);
            Play.PressKey(KeyCode.G);
            Assert.True(UIManager.Instance.journalWindow.gameObject.activeSelf);
        }

        [Fact]
        public void CancelClosesTheOptionsBackToTheMenu()
        {
            Setup.Survival();
            OptionsPanel options = Play.OpenOptions();
            // Escape closes only the options, and the escape menu beneath stays active.
            Play.PressKey(KeyCode.Escape);
            Engine.PlayFrames(20);
            Assert.False(options.gameObject.activeSelf);
            Assert.True(Scenes.Find<EscMenu>().gameObject.activeSelf);
        }
    }
}

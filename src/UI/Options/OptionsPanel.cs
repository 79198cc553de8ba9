using System;
using System.Globalization;
using Jalmeria.Audio;
using Jalmeria.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Options
{
    /// <summary>
    /// Options panel of the escape menu: resolution and fullscreen, UI scale, the four volumes,
    /// language and key bindings. Every change applies at once and is kept in PlayerPrefs.
    /// </summary>
    public class OptionsPanel : MonoBehaviour
    {
        /// <summary>
        /// Smallest UI scale, in tenths; the largest depends on the resolution.
        /// </summary>
        private const int MIN_UI_SCALE_X10 = 5;

        /// <summary>
        /// The escape menu this panel is opened from; it stays open under the panel.
        /// </summary>
        public FadingUI escMenu;
        /// <summary>
        /// Faded in when the panel is closed with Cancel, which also closes the escape menu.
        /// </summary>
        public FadingUI reopenOnCancel;
        public ScreenManager screenManager;
        public RebindingMenu rebindingMenu;

        public Text resolutionText;
        public GameObject fullscreenCheckmark;
        public Slider uiScaleSlider;
        public Text uiScaleText;
        public Slider masterVolumeSlider;
        public Slider musicVolumeSlider;
        public Slider sfxVolumeSlider;
        public Slider ambianceVolumeSlider;

        private bool fullscreen;

        /// <summary>
        /// Called once, right after the panel is created and before the scene starts: connects the
        /// sliders, and from then on each resolution applied (the saved one first, when the
        /// ScreenManager starts) keeps the UI scale within what the screen allows.
        /// </summary>
        public void ManageDefaultOptions()
        {
            ConnectVolumeSlider(masterVolumeSlider, "MasterVolume", volume => AudioManager.Instance.SetMasterVolume(volume));
            ConnectVolumeSlider(musicVolumeSlider, "MusicVolume", volume => AudioManager.Instance.SetMusicVolume(volume));
            ConnectVolumeSlider(sfxVolumeSlider, "SFXVolume", volume => AudioManager.Instance.SetSFXVolume(volume));
            ConnectVolumeSlider(ambianceVolumeSlider, "AmbianceVolume", volume => AudioManager.Instance.SetAmbianceVolume(volume));
            uiScaleSlider.wholeNumbers = true;
            uiScaleSlider.minValue = MIN_UI_SCALE_X10;
            uiScaleSlider.onValueChanged.AddListener(SetUIScale);
            screenManager.screenSizeChangeListeners += OnScreenSizeChanged;
        }

        /// <summary>
        /// The controls show the current values; setting the sliders saves the same volumes.
        /// </summary>
        private void OnEnable()
        {
            fullscreen = Screen.fullScreen;
            masterVolumeSlider.value = AudioManager.Instance.GetMasterVolume();
            musicVolumeSlider.value = AudioManager.Instance.GetMusicVolume();
            sfxVolumeSlider.value = AudioManager.Instance.GetSFXVolume();
            ambianceVolumeSlider.value = AudioManager.Instance.GetAmbianceVolume();
            UpdateScreenTexts();
        }

        private void Update()
        {
            if (!rebindingMenu.IsWaitingForKey && InteractionManager.Instance.UIInteractionPermitted && RebindableInput.GetKeyDown("Cancel"))
            {
                UIManager.Instance.cancelPressedThisFrame = true;
                GetComponent<FadingUI>().FadeOut();
                reopenOnCancel.FadeIn();
            }
        }

        public void SelectNextResolution()
        {
            SelectResolution(screenManager.CurrentResolutionIndex + 1);
        }

        public void SelectPrevResolution()
        {
            SelectResolution(screenManager.CurrentResolutionIndex - 1);
        }

        /// <summary>
        /// Wraps around the list of valid resolutions.
        /// </summary>
        private void SelectResolution(int index)
        {
            int count = screenManager.ValidResolutions.Count;
            screenManager.ApplyResolution(screenManager.ValidResolutions[(index + count) % count], fullscreen, true);
        }

        public void ToggleFullscreen()
        {
            fullscreen = !fullscreen;
            Resolution resolution = screenManager.ValidResolutions[screenManager.CurrentResolutionIndex];
            screenManager.ApplyResolution(resolution, fullscreen, true);
        }

        public void SelectNextLanguage()
        {
            LocalizationManager.Instance.SelectNextLanguage();
        }

        public void SelectPrevLanguage()
        {
            LocalizationManager.Instance.SelectPrevLanguage();
        }

        /// <summary>
        /// The screen passed here may not be applied yet, so its size comes from the arguments. A
        /// smaller screen lowers the UI scale to the new maximum.
        /// </summary>
        private void OnScreenSizeChanged(int width, int height)
        {
            uiScaleSlider.maxValue = Mathf.Max(MIN_UI_SCALE_X10, ScreenManager.GetMaxUIScaleX10(width, height));
            uiScaleSlider.value = PlayerPrefs.GetInt("UIScale", 10);
            SetUIScale(uiScaleSlider.value);
            resolutionText.text = width + " x " + height;
            fullscreenCheckmark.SetActive(fullscreen);
        }

        private void UpdateScreenTexts()
        {
            resolutionText.text = screenManager.ValidResolutionStrings[screenManager.CurrentResolutionIndex];
            fullscreenCheckmark.SetActive(fullscreen);
        }

        /// <summary>
        /// Kept as an int in tenths under "UIScale", as UIManager reads it.
        /// </summary>
        private void SetUIScale(float scaleX10)
        {
            PlayerPrefs.SetInt("UIScale", (int)scaleX10);
            PlayerPrefs.Save();
            UIManager.Instance.UIScale = scaleX10 / 10f;
            uiScaleText.text = (scaleX10 / 10f).ToString("0.0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each volume is saved under the key that AudioManager reads back when it wakes.
        /// </summary>
        private static void ConnectVolumeSlider(Slider slider, string prefsKey, Action<float> apply)
        {
            slider.onValueChanged.AddListener(volume =>
            {
                apply(volume);
                PlayerPrefs.SetFloat(prefsKey, volume);
                PlayerPrefs.Save();
            });
        }
    }
}

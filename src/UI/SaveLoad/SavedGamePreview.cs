/*
 * One entry in the save list, showing a save's name, mode or scenario, turn, timestamp and
 * screenshot, with load, overwrite and delete actions. SetInfo stores the SaveInfo and file name,
 * fills the texts and loads the screenshot sprite. The texts are refilled whenever the language
 * changes while the entry is enabled. Loading can pass through two confirmation dialogs, one for a
 * game version mismatch and one for loading from outside the main menu, before SaveController
 * loads the file. Overwrite and delete also ask for confirmation first.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using Jalmeria.Save;
using Jalmeria.UI.Dialog;

namespace Jalmeria.UI.SaveLoad
{
    public class SavedGamePreview : MonoBehaviour
    {
        private const string LEVEL_NAME_KEY = "SavePreviewLevelName";
        private const string GAME_INFO_KEY = "SavePreviewGameInfo";
        private const string DATETIME_KEY = "SavePreviewDatetime";

        public Image previewImage;
        public Text saveNameText;
        public Text gameModeText;
        public Text dayNumberText;
        public Text datetimeText;

        private SaveInfo saveInfo;
        private string fileName;

		private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateTexts;
        }

        public void SetInfo(SaveInfo saveInfo, string fileName)
        {
            this.saveInfo = saveInfo;
            this.fileName = fileName;
            UpdateTexts();
            previewImage.sprite = Utility.LoadNewSprite(SaveController.GetScreenshotPath(fileName));
        }

        private void OnDestroy()
        {
            // The screenshot's sprite and texture were made for this preview by SetInfo.
            if (fileName != null && previewImage.sprite != null)
            {
                Destroy(previewImage.sprite.texture);
                Destroy(previewImage.sprite);
            }
        }

        private void UpdateTexts()
        {
            // Covers a language change that arrives before SetInfo has supplied the data.
            if (saveInfo != null)
            {
                saveNameText.text = saveInfo.saveName;
                // Survival saves show the translated game mode name; other modes show the
                // translated name of the campaign scenario at levelDataIndex.
                gameModeText.text = LocalizationManager.Instance.GetTranslation(LEVEL_NAME_KEY)
                    .Replace("%mode%", saveInfo.gameMode == GameConstants.GameMode.Survival ?
                        LocalizationManager.Instance.GetTranslation(saveInfo.gameMode.ToString(), LocalizationManager.TranslationCateg.GameMode) :
                        LocalizationManager.Instance.GetTranslation(CampaignManager.Instance.scenarios[saveInfo.levelDataIndex].name, LocalizationManager.TranslationCateg.ScenarioName));
                // turn is zero-based, so a stored turn of 0 is shown as 1.
                dayNumberText.text = LocalizationManager.Instance.GetTranslation(GAME_INFO_KEY)
                    .Replace("%turn%", (saveInfo.turn + 1).ToString());
                // Day, month, hour and minute are padded to two digits, so 9:05 gives 09 and 05;
                // the translated template decides their order.
                datetimeText.text = LocalizationManager.Instance.GetTranslation(DATETIME_KEY)
                    .Replace("%D%", saveInfo.dateTime.Day.ToString().PadLeft(2, '0'))
                    .Replace("%M%", saveInfo.dateTime.Month.ToString().PadLeft(2, '0'))
                    .Replace("%Y%", saveInfo.dateTime.Year.ToString())
                    .Replace("%H%", saveInfo.dateTime.Hour.ToString().PadLeft(2, '0'))
                    .Replace("%m%", saveInfo.dateTime.Minute.ToString().PadLeft(2, '0'));
            }
        }

        public void LoadGame()
        {
            if (!saveInfo.gameVersion.Equals(GlobalControl.Instance.gameVersion))
            {
                DialogManager.Instance.confirmDialog.Open("DifferentGameVersionWarning", LoadGame2);
            }
            else
            {
                LoadGame2();
            }
        }

        public void LoadGame2()
        {
            // Outside the main menu, where no MainMenuController instance exists, loading needs
            // confirmation; from the main menu it loads directly.
            if (MainMenuController.Instance == null)
            {
                DialogManager.Instance.confirmDialog.Open("LoadWarningMessage", DoLoadGame);
            }
            else
            {
                DoLoadGame();
            }   
        }

        private void DoLoadGame()
        {
            SaveController.LoadGame(fileName);
        }

        public void SaveGame()
        {
            DialogManager.Instance.confirmDialog.Open("ConfirmOverwriteSaveFile", DoSaveGame);
        }

        private void DoSaveGame()
        {
            SaveController.SaveGame(fileName, saveInfo.saveName);
            // After overwriting, the FadingUI above the enclosing SaveListPanel is found by
            // searching upward and faded out.
            GetComponentInParent<SaveListPanel>().GetComponentInParent<FadingUI>().FadeOut();
        }

        public void OnDeleteButtonClicked()
        {
            DialogManager.Instance.confirmDialog.Open("ConfirmDeleteSaveFile", DeleteFile);
        }

        private void DeleteFile()
        {
            // Removes the save's files, then destroys this entry so the list matches without being
            // rebuilt.
            SaveController.DeleteSaveFiles(fileName);
            Destroy(gameObject);
        }
    }
}

/*
 * Shows a newcomer's round portrait and display name. The villager is stored so the name can be
 * rebuilt whenever the language changes while the image is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;

namespace Jalmeria.UI.Journal
{
    public class NewcomerReportImage : MonoBehaviour
    {
        public Image portrait;
        public Text villagerName;

        private Village.Villager newcomer;

        public void SetData(Village.Villager newcomer)
        {
            this.newcomer = newcomer;

            // The portrait is set once. Only the name depends on the language.
            portrait.sprite = newcomer.portraitCircle;

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            villagerName.text = Utility.GetVillagerDisplayName(newcomer);
        }

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }
    }
}

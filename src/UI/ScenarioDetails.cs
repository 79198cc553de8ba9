/*
 * Shows a scenario's objectives, map preview, time limit and restriction list. SetData sets the
 * key-driven parts and then calls UpdateVariableTexts, which builds the texts that need a value
 * put in or a split. That step also runs on every language change while the panel is enabled.
 */
using Jalmeria.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class ScenarioDetails : MonoBehaviour
    {
        public LocalizedUIText objectivesDescriptionText;
        public Text durationText;
        public GameObject restrictionList;
        public RestrictionItem restrictionItemPrefab;
        public Image mapPreview;

        private Scenario scenario;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(Scenario scenario)
        {
            this.scenario = scenario;

            objectivesDescriptionText.Key = LocalizationManager.Instance.GetKey(scenario.name, LocalizationManager.TranslationCateg.ScenarioDesc);

            mapPreview.sprite = scenario.mapPreview;

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // Builds the text from the current language, which is why it is redone on language
            // change.
            durationText.text = LocalizationManager.Instance.GetTranslation("ScenarioDuration").Replace("%time%", scenario.timeLimit.ToString());

            // Old rows are removed first and the translated restriction text is split on newlines,
            // one row per line, so a language change replaces the rows rather than adding to them.
            Utility.RemoveAllChildren(restrictionList);
            string[] restrictions = LocalizationManager.Instance.GetTranslation(scenario.name, LocalizationManager.TranslationCateg.ScenarioRestrictions).Split('\n');
            foreach (string restriction in restrictions)
            {
                RestrictionItem restrictionItem = Instantiate(restrictionItemPrefab, restrictionList.transform, false);
                restrictionItem.text.text = restriction;
            }
        }
    }
}

/*
 * Fills one journal row from a VillagerReportData and keeps its translated texts in step with the
 * language. SetData sets everything once. UpdateVariableTexts also runs on each language change
 * while the panel is enabled, and rewrites only the name and the produced-time text.
 */
using Jalmeria.Journal;
using Jalmeria.Localization;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Journal
{
    /// <summary>
    /// One villager's line in the journal: portrait, name, whether it died, health, the hours it
    /// produced for the new day and the modifiers behind them.
    /// </summary>
    public class VillagerReportPanel : MonoBehaviour
    {
        public Image portrait;
        public Text villagerName;
        public GameObject deadIcon;
        public Slider healthBar;
        public Text producedTimeText;
        public Transform modifierList;
        public ModifierIcon modifierIconPrefab;

        private VillagerReportData data;

        private void OnEnable()
        {
            // Subscribing only while enabled pairs with the removal in OnDisable. A disabled panel
            // misses language changes, but SetData rewrites the texts anyway.
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(VillagerReportData data)
        {
            this.data = data;
            portrait.sprite = data.villager.portraitCircle;
            deadIcon.SetActive(data.dead);
            healthBar.maxValue = data.villager.maxHealth;
            healthBar.value = data.villager.currentHealth;

            // Clearing first keeps a reused panel from piling up icons of earlier villagers.
            Utility.RemoveAllChildren(modifierList);
            foreach (VillagerModifier modifier in data.villager.modifiers)
            {
                Instantiate(modifierIconPrefab, modifierList, false).SetData(modifier);
            }

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // A language change can arrive before SetData has given any data.
            if (data != null)
            {
                villagerName.text = Utility.GetVillagerDisplayName(data.villager);
                // For producedTime 5, each "%time%" in the translation becomes "5".
                producedTimeText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", data.producedTime.ToString());
            }
        }
    }
}

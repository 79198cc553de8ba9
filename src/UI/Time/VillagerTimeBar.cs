/*
 * SetVillager stores the villager and sets both the bar and the text; while the bar is enabled,
 * each language change re-runs UpdateText so the hours follow the language, but the fill changes
 * only on the next SetVillager.
 */
using Jalmeria.Localization;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Time
{
    /// <summary>
    /// A villager's action time left this turn, as a bar filled up to the turn's maximum and as
    /// hours.
    /// </summary>
    public class VillagerTimeBar : MonoBehaviour
    {
        public Image bar;
        public Text timeText;

        private Villager villager;

        private void OnEnable()
        {
            // The subscription lasts only while enabled and is removed in OnDisable, so hidden
            // bars are not retranslated.
            LocalizationManager.Instance.onLanguageChanged += UpdateText;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateText;
        }

        public void SetVillager(Villager villager)
        {
            this.villager = villager;
            // The float cast avoids integer division. Example: 6 hours left of 12 gives a fill of
            // 0.5.
            bar.fillAmount = (float)villager.actionTime / GameConstants.Instance.villagerMaxActionTimePerTurn;
            UpdateText();
        }

        private void UpdateText()
        {
            // A language change can come before any SetVillager, when no villager is stored yet.
            if (villager != null)
            {
                timeText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", villager.actionTime.ToString());
            }
        }
    }
}

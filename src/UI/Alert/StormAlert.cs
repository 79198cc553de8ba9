/*
 * Shows a storm report: storm type, strength and number of damaged buildings, each put into a
 * translated sentence. InitContent runs again each time the language changes while the alert is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using Jalmeria.EventReport;

namespace Jalmeria.UI.Alert
{
    public class StormAlert: AbstractAlert
    {
        public Text typeText;

        public Text strengthText;

        public Text damagedBuildingCountText;

        public StormReport report;

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed alert
            // from being refreshed.
            LocalizationManager.Instance.onLanguageChanged += InitContent;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= InitContent;
        }

        public override void InitContent()
        {
            // The storm type is stored as a language key, so it is translated at display time and
            // then put in place of %type%.
            typeText.text = LocalizationManager.Instance.GetTranslation("StormAlertTypeInfo").Replace("%type%", LocalizationManager.Instance.GetTranslation(report.stormTypeLangKey));
            strengthText.text = LocalizationManager.Instance.GetTranslation("StormAlertStrengthInfo").Replace("%strength%", report.strength.ToString());
            damagedBuildingCountText.text = LocalizationManager.Instance.GetTranslation("StormAlertDamagedBuildingCount").Replace("%count%", report.damagedBuildingCount.ToString());
            // The badge is hidden; the damaged-building count appears in the text instead.
            SetQuantity(-1);
        }
    }
}

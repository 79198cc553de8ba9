/*
 * Shows one villager's skill level-up: portrait, name, skill icon, skill name and the text for the
 * level reached. InitContent also runs each time the language changes while the alert is enabled,
 * so the texts built here are redone in the new language.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.EventReport;
using Jalmeria.Localization;

namespace Jalmeria.UI.Alert
{
	public class SkillUpAlert: AbstractAlert
	{
        public Image villagerPortrait;

        public LocalizedUIText villagerNameText;

        public SkillIcon skillIcon;

        public LocalizedUIText skillNameText;

        public Text reachedLevelText;

        public SkillUpReport report;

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
            villagerPortrait.sprite = report.villager.portraitCircle;
            // The villager's display name is given as the localized text's key.
            villagerNameText.Key = Utility.GetVillagerDisplayName(report.villager);
            skillIcon.SetData(report.skill, report.reachedLevel);
            skillNameText.Key = LocalizationManager.Instance.GetKey(report.skill.name, LocalizationManager.TranslationCateg.Skill);
            // The level is itself translated from a key and put in place of %level% inside the
            // translated ReachedLevel sentence.
            reachedLevelText.text = LocalizationManager.Instance.GetTranslation("ReachedLevel").Replace("%level%", LocalizationManager.Instance.GetTranslation(Utility.GetSkillLevelKey(report.reachedLevel)));
            // A single skill-up has no count, so the badge is hidden.
            SetQuantity(-1);
        }
	}
}

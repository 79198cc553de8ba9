/*
 * Shows a required time and, when a time skill bonus of the selected villager changed it, also the
 * base time, the bonus percentage and the skill icon. SetData stores the values and looks up the
 * bonus once. UpdateTexts redraws from the stored values, including on language changes while
 * enabled.
 */
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Jalmeria.Localization;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tooltip
{
    public class TimeReqTooltip : MonoBehaviour
    {
        public Text timeReqText;
        public Text baseText;
        public Text bonusText;
        public SkillIcon skillIcon;

        private int baseReqTime;
        private int finalReqTime;
        private Skill skill;
        private TimeSkillBonus timeSkillBonus;

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateTexts;
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateTexts;
        }

        public void SetData(int baseReqTime, int finalReqTime, Skill skill)
        {
            this.baseReqTime = baseReqTime;
            this.finalReqTime = finalReqTime;
            this.skill = skill;
            // The bonus belongs to the villager selected when SetData runs; a null skill means
            // there is no bonus.
            timeSkillBonus = skill == null ? null : Utility.GetSkillBonus<TimeSkillBonus>(skill, VillagerSelector.Instance.SelectedVillager);
            UpdateTexts();
        }

        private void UpdateTexts()
        {
            timeReqText.text = LocalizationManager.Instance.GetTranslation("TimeReqTooltip").Replace("%time%", finalReqTime.ToString());
            // Example: base 10 and final 8 with a bonus show the extra rows; base 10 and final 10
            // hide them even if a bonus exists.
            bool displayBonus = timeSkillBonus != null && baseReqTime != finalReqTime;
            if (displayBonus)
            {
                baseText.text = LocalizationManager.Instance.GetTranslation("TimeReqBase").Replace("%time%", baseReqTime.ToString());
                bonusText.text = LocalizationManager.Instance.GetTranslation("TimeReqBonus").Replace("%percentage%", timeSkillBonus.percentage.ToString());
                skillIcon.SetData(skill, Utility.GetProgress(VillagerSelector.Instance.SelectedVillager, skill));
            }

            // Toggling the parents hides each row together with its label; hidden texts keep their
            // old values.
            baseText.transform.parent.gameObject.SetActive(displayBonus);
            bonusText.transform.parent.gameObject.SetActive(displayBonus);
        }
    }
}

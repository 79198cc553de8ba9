using Jalmeria.Localization;
using Jalmeria.Village;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	/// <summary>
	/// Compact skill icon with a tooltip. Skill may be null, which shows the no-skill icon and the
	/// tooltip objects for that case.
	/// </summary>
	public class SkillIcon : MonoBehaviour
	{
		/// <summary>
		/// Indicates how much stars are displayed.
		/// <para>The stars use the <see cref="starOn"/> and <see cref="starOff"/> sprites from the description panel</para>
		/// </summary>
		public Image[] levelStars;

		/// <summary>
		/// Sprite for a level star
		/// </summary>
		public Sprite starOn;

		/// <summary>
		/// Sprite for an empty star
		/// </summary>
		public Sprite starOff;

		/// <summary>
		/// Icon of the skill
		/// </summary>
		public Image icon;

		/// <summary>
		/// Name of the skill
		/// </summary>
		public Text toolTipNameText;

		/// <summary>
		/// Level of the skill
		/// </summary>
		public Text toolTipLevelText;

		/// <summary>
		/// Progression to the next level in units on hundreds (%)
		/// </summary>
		public Text toolTipProgressText;

		/// <summary>
		/// Progression to the next level represented by a bar
		/// </summary>
		public Slider toolTipProgressBar;

		/// <summary>
		/// Icon that represents the fact that a villager has no skill in this skill
		/// </summary>
		public Sprite noSkillIcon;

		/// <summary>
		/// Objects that are shown on tooltip when there is no skill
		/// </summary>
		public GameObject[] skillNullTooltipObjects;

		/// <summary>
		/// Objects that are shown the icon has a skill.
		/// <para>Note : displayed only you hover the icon of course.</para>
		/// </summary>
		public GameObject[] skillNotNullTooltipObjects;

		/// <summary>
		/// Progress stat of the icon. Used to display the tooltip description of the level.
		/// <para>This value is also used to know if the skill is null or not on hover.</para>
		/// </summary>
		protected float progress;

		private void OnEnable()
		{
			// The tooltip text is rebuilt when the language changes, since it is built from
			// translations.
			LocalizationManager.Instance.onLanguageChanged += UpdateToolTipTexts;
		}

		private void OnDisable()
		{
			LocalizationManager.Instance.onLanguageChanged -= UpdateToolTipTexts;
		}

		public virtual void SetData(Skill skill, float level)
		{
			SetSkill(skill);
			SetLevel(level);
		}

		private void SetSkill(Skill skill)
		{
			// Both object sets are toggled so that exactly one tooltip variant is visible.
			foreach (var tooltipObject in skillNullTooltipObjects)
			{
				tooltipObject.SetActive(skill == null);
			}

			foreach (var tooltipObject in skillNotNullTooltipObjects)
			{
				tooltipObject.SetActive(skill != null);
			}

			icon.sprite = skill == null ? noSkillIcon : skill.icon;

			// The name key is only set for a real skill. Without a skill, the name stays as it
			// was.
			if (skill != null && toolTipNameText != null)
			{
				toolTipNameText.GetComponent<LocalizedUIText>().Key = LocalizationManager.Instance.GetKey(skill.name, LocalizationManager.TranslationCateg.Skill);
			}
		}

		private void SetLevel(float progress)
		{
			this.progress = progress;
			
			icon.material = GetIconMaterial(progress);

			for (int i = 0; i < levelStars.Length; i++)
			{
				// Stars toggle sprites rather than being hidden, so the icon layout stays the
				// same.
				levelStars[i].sprite = (progress >= i + 1) ? starOn : starOff;
			}
			
			// Texts come after progress is stored, because they read this.progress.
			UpdateToolTipTexts();
			UpdateToolTipProgressBarValue(progress);
		}

		protected virtual void UpdateToolTipProgressBarValue(float progress)
		{
			if (toolTipProgressBar != null)
			{
				toolTipProgressBar.value = progress % 1;
				// The bar is hidden at max level, since there is no next level.
				toolTipProgressBar.gameObject.SetActive(progress < GameConstants.Instance.maxLevel);
			}
		}

		protected virtual UnityEngine.Material GetIconMaterial(float progress)
		{
			return progress == 0 ? GameConstants.Instance.grayedSpriteMaterial : null;
		}

		protected virtual void UpdateToolTipTexts()
		{
			if (toolTipLevelText != null)
			{
				toolTipLevelText.text = LocalizationManager.Instance.GetTranslation("SkillToolTipLevel").Replace("%level%", LocalizationManager.Instance.GetTranslation(Utility.GetSkillLevelKey(Mathf.FloorToInt(progress))));
			}
			if (toolTipProgressText != null)
			{
				toolTipProgressText.gameObject.SetActive(progress < GameConstants.Instance.maxLevel);
				// Example: progress 2.456 shows 45. The fraction is floored, not rounded.
				toolTipProgressText.text = LocalizationManager.Instance.GetTranslation("SkillToolTipProgress").Replace("%value%", Mathf.FloorToInt((progress % 1) * 100).ToString());
			}
		}
	}
}

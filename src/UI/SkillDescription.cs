using Jalmeria.Localization;
using Jalmeria.Village;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	/// <summary>
	/// Detail view of a skill. The integer part of progress is the level, and the fractional part
	/// is progress toward the next level.
	/// </summary>
	public class SkillDescription : MonoBehaviour
	{

		/// <summary>
		/// Indicates how much stars are displayed.
		/// <para>The stars use bright sprites when active and dark sprites when not active</para>
		/// </summary>
		public Image[] levelStars;

		/// <summary>
		/// Icon of the skill
		/// </summary>
		public Image icon;

		/// <summary>
		/// Name of the skill
		/// </summary>
		public LocalizedUIText nameText;

		/// <summary>
		/// Level of the skill
		/// </summary>
		public LocalizedUIText levelText;

		/// <summary>
		/// Progression to the next level
		/// </summary>
		public Slider progressBar;

		/// <summary>
		/// Progress stat of the icon. Used to display the tooltip description of the level.
		/// <para>This value is also used to know if the skill is null or not on hover.</para>
		/// </summary>
		protected float progress;

		public virtual void SetData(Skill skill, float level)
		{
			SetSkill(skill);
			SetLevel(level);
		}

		private void SetSkill(Skill skill)
		{
			icon.sprite = skill.icon;
			nameText.GetComponent<LocalizedUIText>().Key = LocalizationManager.Instance.GetKey(skill.name, LocalizationManager.TranslationCateg.Skill);
		}

		private void SetLevel(float progress)
		{
			this.progress = progress;

			icon.material = GetIconMaterial(progress);

			for (int i = 0; i < levelStars.Length; i++)
			{
				// Star i is shown once the level reaches i+1. For example, 2.4 shows two stars.
				levelStars[i].gameObject.SetActive(progress >= i + 1);
			}

			levelText.Key = Utility.GetSkillLevelKey(Mathf.FloorToInt(progress));

			UpdateProgressBarValue(progress);
		}

		protected virtual void UpdateProgressBarValue(float progress)
		{
			if (progressBar != null)
			{
				// Only the fraction is shown: 2.4 fills the bar to 0.4.
				progressBar.value = progress % 1;
			}
		}

		protected virtual UnityEngine.Material GetIconMaterial(float progress)
		{
			// Level exactly 0 means the skill is unlearned, so the icon is drawn grayed.
			return progress == 0 ? GameConstants.Instance.grayedSpriteMaterial : null;
		}
	}
}

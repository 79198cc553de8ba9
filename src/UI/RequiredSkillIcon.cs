/*
 * Shows a skill that a task requires, reusing the base icon's stars and tooltip, and adds a star
 * background showing whether the currently selected villager meets that required level.
 */
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using Jalmeria.UI.VillagerUI;

namespace Jalmeria.UI
{
	public class RequiredSkillIcon : SkillIcon
	{
		/// <summary>
		/// Background for the stars indicating that the selected villager has the required skill
		/// </summary>
		public Image starsBg;

		public Sprite validBgSprite;
		public Sprite invalidBgSprite;

		public override void SetData(Skill skill, float level)
		{
			base.SetData(skill, level);

			// This runs after the base call. The level is floored before the check, so a
			// requirement of 2.7 is tested as level 2.
			starsBg.sprite = Utility.IsSkilledEnough(VillagerSelector.Instance.SelectedVillager, skill, Mathf.FloorToInt(level)) ? validBgSprite : invalidBgSprite;
		}

		protected override void UpdateToolTipTexts()
		{
			toolTipLevelText.text = LocalizationManager.Instance.GetTranslation("RequiredSkillToolTipLevel").Replace("%level%", LocalizationManager.Instance.GetTranslation(Utility.GetSkillLevelKey(Mathf.FloorToInt(progress))));
		}

		protected override UnityEngine.Material GetIconMaterial(float progress)
		{
			// Returning null means this icon is never grayed, even at level 0.
			return null;
		}

		protected override void UpdateToolTipProgressBarValue(float progress)
		{
		}
	}
}

/*
 * SetData fills one row of a skill: the level's name key, the villagers at that level, its time
 * bonus and an icon for every building and craft recipe whose requirement is exactly this skill
 * and level and that the scenario can unlock. While enabled, the row retranslates its bonus text
 * on each language change.
 */
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Window
{
    /// <summary>
    /// One level of a skill in the skills window: how many villagers reached it, its time bonus and
    /// the buildings and recipes it unlocks (greyed while still locked).
    /// </summary>
    public class SkillDataLine : MonoBehaviour
    {
        public LocalizedUIText levelText;
        public Text villagerCountText;
        public Text timeBonusText;
        public Transform unlocksContainer;
        public Image unlockIconPrefab;

        private TimeSkillBonus timeBonus;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateTimeBonusText;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateTimeBonusText;
        }

        /// <summary>
        /// index 0 is level 1.
        /// </summary>
        public void SetData(Skill skill, int index)
        {
            // bonusByLevel is read with index, while the villager count and the requirements use
            // level. Example: index 2 reads bonusByLevel[2] and lists villagers and unlocks at
            // level 3.
            int level = index + 1;
            levelText.Key = Utility.GetSkillLevelKey(level);
            villagerCountText.text = Village.Village.Instance.GetSkilledVillagerCount(skill, level).ToString();

            // Reset, so a reused row never keeps an earlier skill's bonus; an index past
            // bonusByLevel leaves it null and hides the text.
            timeBonus = null;
            if (index < skill.bonusByLevel.Length)
            {
                foreach (SkillBonus bonus in skill.bonusByLevel[index].skillBonusArray)
                {
                    // If a level lists several time bonuses, the last one found is kept.
                    if (bonus is TimeSkillBonus)
                    {
                        timeBonus = (TimeSkillBonus)bonus;
                    }
                }
            }
            UpdateTimeBonusText();

            UnlocksManager unlocksManager = Village.Village.Instance.unlocksManager;
            // Old icons leave at once, so repeated SetData calls do not stack icons.
            Utility.RemoveAllChildren(unlocksContainer);
            foreach (BuildingGroup group in Database.Instance.buildingList.groups)
            {
                foreach (Building.Building building in group.buildings)
                {
                    // Only an exact minLevel match counts, so each building appears on a single
                    // level row of its skill.
                    if (IsUnlockedAt(building.unlockSkillReq, skill, level) && UnlocksManager.IsUnlockableInScenario(building))
                    {
                        AddUnlockIcon(building.icon, unlocksManager.IsUnlocked(building));
                    }
                }
            }
            foreach (CraftRecipeList recipeList in Database.Instance.craftRecipeLists)
            {
                foreach (CraftRecipeGroup group in recipeList.groups)
                {
                    foreach (CraftRecipe recipe in group.recipes)
                    {
                        if (IsUnlockedAt(recipe.skillRequirement, skill, level) && UnlocksManager.IsUnlockableInScenario(recipe))
                        {
                            // A recipe is shown with its product item's icon.
                            AddUnlockIcon(recipe.product.item.icon, unlocksManager.IsUnlocked(recipe));
                        }
                    }
                }
            }
        }

        private static bool IsUnlockedAt(SkillRequirement requirement, Skill skill, int level)
        {
            // A null requirement means no skill is needed, so such entries appear on no row.
            return requirement != null && requirement.skill == skill && requirement.minLevel == level;
        }

        private void AddUnlockIcon(Sprite sprite, bool unlocked)
        {
            Image icon = Instantiate(unlockIconPrefab, unlocksContainer, false);
            icon.sprite = sprite;
            // Locked entries get the locked material, which greys them; unlocked ones the default.
            icon.material = unlocked ? GameConstants.Instance.defaultSpriteMaterial : GameConstants.Instance.lockedRecipeSpriteMaterial;
        }

        private void UpdateTimeBonusText()
        {
            // The text is hidden when the level has no time bonus.
            timeBonusText.gameObject.SetActive(timeBonus != null);
            if (timeBonus != null)
            {
                // The bonus percentage replaces %percentage% in the translated text.
                timeBonusText.text = LocalizationManager.Instance.GetTranslation("TimeReqBonus").Replace("%percentage%", timeBonus.percentage.ToString());
            }
        }
    }
}

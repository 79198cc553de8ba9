/*
 * Recomputes which buildings and craft recipes the village has unlocked. UpdateLists first takes,
 * for each skill, the highest truncated progress among all villagers. It then walks the database's
 * building groups and craft recipe lists, adding any entry not yet unlocked whose scenario rules,
 * skill level and workshop needs are all met. Entries are only ever appended, so an unlock
 * persists for this component's lifetime. Afterwards it grants achievements when the whole
 * catalogue is unlocked and can tell the skills window how many new unlocks were reported.
 */
using System.Collections.Generic;
using ExposeProperty;
using Jalmeria.Map;
using Jalmeria.UI.Window;
using UnityEngine;

namespace Jalmeria.Village.Manager
{
    using Jalmeria.Building;

    public class UnlocksManager : ExposableMonobehaviour
    {
        public SkillsWindow skillsWindow;
        /// <summary>
        /// Grows only through UpdateLists; IsUnlocked checks it with a linear Contains scan.
        /// </summary>
        List<Recipe.CraftRecipe> unlockedCraftRecipes;
        List<Building> unlockedBuildings;

        /// <summary>
        /// The lists are created here, so UpdateLists and IsUnlocked expect Awake to have run
        /// first.
        /// </summary>
        void Awake()
        {
            unlockedCraftRecipes = new List<Recipe.CraftRecipe>();
            unlockedBuildings = new List<Building>();
        }

        /// <summary>
        /// newRecipes and newBuildings are optional caller lists that receive just the entries
        /// unlocked by this call; updateUnlockInfo decides whether the count is sent to the skills
        /// window.
        /// </summary>
        public void UpdateLists(bool updateUnlockInfo = true, List<Recipe.CraftRecipe> newRecipes = null, List<Building> newBuildings = null)
        {
            // Counts only unlocks written into a caller list, so when both lists are null the
            // skills window is told 0 even if entries were unlocked.
            int newUnlocks = 0;
            // Progress is truncated by the int cast: villagers at 3.7 and 2.9 in the same skill
            // record a maximum of 3.
            Dictionary<Skill, int> maxSkillLevels = new Dictionary<Skill, int>();
            foreach (Villager villager in Village.Instance.Villagers)
            {
                foreach (KnownSkill knownSkill in villager.knownSkills)
                {
                    if (maxSkillLevels.TryGetValue(knownSkill.skill, out int recordedMax))
                    {
                        if ((int) knownSkill.progress > recordedMax)
                        {
                            maxSkillLevels[knownSkill.skill] = (int) knownSkill.progress;
                        }
                    }
                    else
                    {
                        maxSkillLevels[knownSkill.skill] = (int) knownSkill.progress;
                    }
                }
            }

            //UNLOCK CRAFT RECIPES and BUILDINGS

            int buildingsKnown = 0;
            foreach (BuildingGroup buildingGroup in Database.Instance.buildingList.groups)
            {
                foreach (Building building in buildingGroup.buildings)
                {
                    // Every entry walked is counted, unlocked or not, so the total can be compared
                    // with the unlocked list for the achievement.
                    buildingsKnown++;
                    // All four checks must pass; a building with an empty workshop array passes
                    // AreFulfilled.
                    if (!IsUnlocked(building) && IsUnlockableInScenario(building)
                        && IsFulfilled(building.unlockSkillReq, maxSkillLevels)
                        && AreFulfilled(building.unlockWorkshopReqs))
                    {
                        unlockedBuildings.Add(building);
                        if (newBuildings != null)
                        {
                            newBuildings.Add(building);
                            newUnlocks++;
                        }
                    }
                }
            }

            int craftRecipesKnown = 0;
            //CraftRecipes
            foreach (Recipe.CraftRecipeList craftRecipeList in Database.Instance.craftRecipeLists)
            {
                foreach (Recipe.CraftRecipeGroup craftRecipeGroup in craftRecipeList.groups)
                {
                    foreach (Recipe.CraftRecipe craftRecipe in craftRecipeGroup.recipes)
                    {
                        craftRecipesKnown++;
                        // Recipes carry a single skill requirement and a single workshop
                        // requirement, whereas buildings may list several workshops.
                        if (!IsUnlocked(craftRecipe) && IsUnlockableInScenario(craftRecipe)
                                && IsFulfilled(craftRecipe.skillRequirement, maxSkillLevels)
                                && IsFulfilled(craftRecipe.workshopRequirement))
                        {
                            unlockedCraftRecipes.Add(craftRecipe);
                            if (newRecipes != null)
                            {
                                newRecipes.Add(craftRecipe);
                                newUnlocks++;
                            }
                        }
                    }
                }
            }

            // Equality means the unlocked list is as long as the number of recipe entries walked.
            if (unlockedCraftRecipes.Count == craftRecipesKnown)
            {
                Steam.AchievementManager.Instance.UnlockAchievement(Steam.AchievementManager.AchievementId.Craftsmaster);
            }

            if (unlockedBuildings.Count == buildingsKnown)
            {
                Steam.AchievementManager.Instance.UnlockAchievement(Steam.AchievementManager.AchievementId.MasterBuilder);

            }

            if (updateUnlockInfo)
            {
                skillsWindow.SetNewUnlocks(newUnlocks);
            }
        }

        /// <summary>
        /// Unlock-all and Survival mode skip the scenario lists. Otherwise an empty whitelist
        /// allows everything, a non-empty one allows only its members, and the blacklist is checked
        /// last, so a building on both lists is refused.
        /// </summary>
        public static bool IsUnlockableInScenario(Building building)
        {
            if (Save.GlobalControl.Instance.unlockAll)
            {
                return true;
            }
            if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
            {
                return true;
            }
            if (LevelController.Instance.CurrentScenario.buildingWhiteList.Length != 0 && !Utility.Contains<Building>(LevelController.Instance.CurrentScenario.buildingWhiteList, building))
            {
                return false;
            }
            if (Utility.Contains<Building>(LevelController.Instance.CurrentScenario.buildingBlackList, building))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same rules as the building overload, applied to the scenario's craft whitelist and
        /// blacklist.
        /// </summary>
        public static bool IsUnlockableInScenario(Recipe.CraftRecipe recipe)
        {
            if (Save.GlobalControl.Instance.unlockAll)
            {
                return true;
            }
            if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
            {
                return true;
            }
            if (LevelController.Instance.CurrentScenario.craftWhiteList.Length != 0 && !Utility.Contains<Recipe.CraftRecipe>(LevelController.Instance.CurrentScenario.craftWhiteList, recipe))
            {
                return false;
            }
            if (Utility.Contains<Recipe.CraftRecipe>(LevelController.Instance.CurrentScenario.craftBlackList, recipe))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A requirement with no workshop prefab counts as met.
        /// </summary>
        bool IsFulfilled(Recipe.WorkshopRequirement workshopReq)
        {
            if (workshopReq.workshopPrefab == null || Save.GlobalControl.Instance.unlockAll)
            {
                return true;
            }
            return Village.Instance.HasWorkshop(workshopReq.workshopPrefab);
        }

        /// <summary>
        /// A missing requirement or skill counts as met. A skill no villager knows is treated as
        /// level 0, so minLevel 0 still passes; with a recorded maximum of 3, a minLevel of 4
        /// fails.
        /// </summary>
        bool IsFulfilled(Recipe.SkillRequirement skillReq, Dictionary<Skill, int> maxSkillLevels)
        {
            if (skillReq == null || skillReq.skill == null || Save.GlobalControl.Instance.unlockAll)
            {
                return true;
            }
            if (!maxSkillLevels.TryGetValue(skillReq.skill, out int maxLevel))
            {
                maxLevel = 0;
            }
            return maxLevel >= skillReq.minLevel;
        }

        /// <summary>
        /// Every listed workshop must be present; an empty array yields true.
        /// </summary>
        bool AreFulfilled(Recipe.WorkshopRequirement[] workshopReqs)
        {
            foreach (Recipe.WorkshopRequirement workshopReq in workshopReqs)
            {
                if (!IsFulfilled(workshopReq))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsUnlocked(Recipe.CraftRecipe craftRecipe)
        {
            return unlockedCraftRecipes.Contains(craftRecipe);
        }

        public bool IsUnlocked(Building building)
        {
            return unlockedBuildings.Contains(building);
        }
    }
}

/*
 * Holds the public settings of one scenario: demo access, objective closing and end-of-day tips,
 * teams, unlocks, building and recipe lists, seed and level data. IsOfTypeDoBeforeDeadline
 * inspects that level data's objectives.
 */
using Jalmeria.Building;
using Jalmeria.Recipe;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalmeria
{
    /// <summary>
    /// Define all values related to the current scenario
    /// </summary>
	public class Scenario : MonoBehaviour
    {
        public bool playableInDemo;
        public bool allowCloseObjectives = true;
        public bool allowEndOfDayTips = true;
        public Villager unlockedVillager;
        public int timeLimit;
        public Sprite mapPreview;
        public LevelData levelData;
        public string seed;
        public Villager[] fixedTeam;
        public Scenario[] requirements;
        public bool disableAgriTab, disableBuildtab;
        public Jalmeria.Building.Building[] buildingWhiteList, buildingBlackList;
        public CraftRecipe[] craftWhiteList, craftBlackList;

        /// <summary>
        /// Returns true at the first objective marked requiredToWin, and false when none is marked
        /// or the list is empty.
        /// </summary>
        public bool IsOfTypeDoBeforeDeadline()
        {
            foreach (var objective in levelData.objectiveList.objectives)
            {
                if (objective.requiredToWin)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

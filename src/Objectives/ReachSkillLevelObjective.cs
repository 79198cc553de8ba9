/*
 * Count objective for how many villagers have reached a skill level, rechecked on each villager
 * skill-up.
 */
using UnityEngine;
using Jalmeria.Village;

namespace Jalmeria.Objectives {
    public class ReachSkillLevelObjective : ObjectiveWithCount
    {
        public Skill skill;
        /// <summary>
        /// Level each villager needs; goalValue is the number of such villagers.
        /// </summary>
        public int level;

        public override void Enable()
        {
            Village.Village.Instance.onVillagerSkillUp += CheckCompleted;
        }

        public override void Disable()
        {
            Village.Village.Instance.onVillagerSkillUp -= CheckCompleted;
        }

        public override int GetCurrentValue()
        {
            return Village.Village.Instance.GetSkilledVillagerCount(skill, level);
        }
    }
}

/*
 * Holds a skill's icons, tool and trait links, levelling time and per-level bonuses.
 */
using Jalmeria.Item.Tool;
using UnityEngine;

namespace Jalmeria.Village
{
    public class Skill : MonoBehaviour
    {
        public Sprite icon;
        public Sprite tabIcon;
        public Sprite tabIconSelected;
        public ToolCategory requireTool;
        public Villager.Trait doubleXPTrait;
        public float reqHoursToLevelUp = 20;
        public SkillBonusArray[] bonusByLevel;

        /// <summary>
        /// Wraps one level's bonuses, as Unity does not serialize nested arrays directly.
        /// </summary>
        [System.Serializable]
        public class SkillBonusArray
        {
            public SkillBonus[] skillBonusArray;
        }
    }
}

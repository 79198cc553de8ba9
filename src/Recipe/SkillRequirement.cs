/*
 * Names a skill and the minimum level required in it.
 */
using System;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    public class SkillRequirement
    {
        public Skill skill;

        public int minLevel;
    }
}

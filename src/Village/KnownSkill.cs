/*
 * Serializable pairing of a skill with its float progress.
 */
using System;

namespace Jalmeria.Village
{
    [Serializable]
    public class KnownSkill
    {
        public Skill skill;
        public float progress;

        public KnownSkill()
        {
        }
    }
}

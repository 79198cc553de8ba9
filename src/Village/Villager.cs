using System.Collections.Generic;
using Jalmeria.Attribute;
using Jalmeria.Item;
using UnityEngine;

namespace Jalmeria.Village
{
    /// <summary>
    /// One villager: portraits, traits, health, action hours, known skills, the day's modifiers
    /// and the equipped tool, which is kept as a child object so it is saved with the villager.
    /// </summary>
    public class Villager : MonoBehaviour
    {
        /// <summary>
        /// Villager traits; None leaves a skill without a double-XP trait.
        /// </summary>
        public enum Trait
        {
            None,
            Agile,
            Asocial,
            Autodidact,
            Builder,
            Clumsy,
            ColdSensitive,
            Cook,
            Craftsman,
            Fearful,
            FragileHealth,
            Glutton,
            GoodPickaxe,
            Insomniac,
            LittleBelly,
            LongSleeper,
            Lucky,
            Noisy,
            Recuperator,
            Repairer,
            Social,
            Stupid,
            Teacher,
            WellClothed
        }

        public Sprite portraitCircle;
        public Sprite portraitRect;
        public Sprite mapSprite;
        public Trait[] traits = new Trait[0];
        public int maxHealth;

        [FieldToSave]
        public int currentHealth;
        [FieldToSave]
        public int actionTime;
        [FieldToSave]
        public int turnProducedTime;
        [FieldToSave]
        public KnownSkill[] knownSkills = new KnownSkill[0];
        [FieldToSave]
        public List<VillagerModifier> modifiers = new List<VillagerModifier>();

        private ItemInstance equippedTool;

        /// <summary>
        /// Setting a tool moves it under this villager.
        /// </summary>
        public ItemInstance EquippedTool
        {
            get { return equippedTool; }
            set
            {
                equippedTool = value;
                if (value != null)
                {
                    value.transform.SetParent(transform, false);
                }
                Village.Instance.EquippedToolChanged(value);
            }
        }

        public bool HasTrait(Trait trait)
        {
            return System.Array.IndexOf(traits, trait) >= 0;
        }

        /// <summary>
        /// Progress in the skill, 0 when it is not known.
        /// </summary>
        public float GetProgress(Skill skill)
        {
            foreach (KnownSkill knownSkill in knownSkills)
            {
                if (knownSkill.skill == skill)
                {
                    return knownSkill.progress;
                }
            }
            return 0f;
        }
    }
}

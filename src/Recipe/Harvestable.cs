/*
 * Marks a map object as harvestable and holds the skill, time and tool uses it needs, its
 * products, the entity left behind and a sound. The harvested flag is hidden from the inspector.
 */
using FMODUnity;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Map;
using UnityEngine;

namespace Jalmeria.Recipe
{
    public class Harvestable : MonoBehaviour
    {
        public SkillRequirement skillRequirement;

        public int time;

        public MapEntity entityAfterExtraction;

        public HarvestProduct[] products;

        public int requiredToolUses = 1;

        [HideInInspector]
        public bool harvested;

        [EventRef]
        public string harvestedSound;
    }
}

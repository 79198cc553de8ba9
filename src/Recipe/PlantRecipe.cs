/*
 * Describes planting: a seed item and how many are needed, the young and grown plant entities, a
 * time and a sound.
 */
using FMODUnity;
using Jalmeria.Map;
using Jalmeria.Item;
using UnityEngine;


namespace Jalmeria.Recipe
{
    public class PlantRecipe : MonoBehaviour
    {
        public int requiredQuantity = 1;

        public MapEntity grownUpPlant;

        public MapEntity youngPlant;

        public Item.Item seedItem;

        public int requiredTime;

        [EventRef]
        public string plantSound;

        /// <summary>
        /// Builds a requirement for requiredQuantity of the seed item itself, with the category
        /// left at its default, so only that item satisfies it.
        /// </summary>
        public MaterialRequirement GetMaterialRequirement()
        {
            MaterialRequirement result = default(MaterialRequirement);
            result.referenceItem = true;
            result.quantity = requiredQuantity;
            result.item = seedItem;
            return result;
        }
    }
}

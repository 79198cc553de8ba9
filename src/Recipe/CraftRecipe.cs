/*
 * Describes one craft recipe as a component, holding data only. It stores an icon, the required
 * time, the skill, the material and workshop requirements, a sound and the single product.
 * RecipeUtility reads these fields when grouping, filtering and instantiating products.
 */
using System;
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Material;
using UnityEngine;
using FMODUnity;

namespace Jalmeria.Recipe
{
    [Serializable]
    public class CraftRecipe : MonoBehaviour
    {
        public Sprite icon;

        public int requiredTime;
        
        public SkillRequirement skillRequirement;

        public MaterialRequirement[] materialRequirements;

        public CraftProduct product;

        public WorkshopRequirement workshopRequirement;

        [EventRef]
        public string craftSound;
    }
}

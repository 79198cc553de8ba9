/*
 * Central lookup for game data set in the inspector: items, buildings, recipe lists, skills and
 * trait data. On Awake the first instance becomes the static Instance and groups every item
 * carrying a Material component by category. Any later instance destroys its own GameObject
 * instead. The lookup methods then search these lists linearly and return the first match or null.
 */
using System.Collections.Generic;
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Recipe;
using Jalmeria.Village;
using UnityEngine;
using Material = Jalmeria.Item.Material.Material;

namespace Jalmeria
{
    public class Database : MonoBehaviour
    {
        private static Database instance;
        public static Database Instance { get { return instance; } }

        public ItemList itemList;
        public BuildingList buildingList;
        public CraftRecipeList[] craftRecipeLists;
        public Skill[] skills;
        public TraitData[] traitDatas;

        private Dictionary<MaterialCategory, List<Material>> materialsByCategory;

        public Dictionary<MaterialCategory, List<Material>> MaterialsByCategory { get { return materialsByCategory; } }

        /// <summary>
        /// Only the first Database keeps running; a duplicate's Awake destroys its GameObject. This
        /// is why the category map is built only once.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                CreateEssencesOfCategoryList();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void CreateEssencesOfCategoryList()
        {
            materialsByCategory = new Dictionary<MaterialCategory, List<Material>>();

            foreach (Item.Item item in itemList.items)
            {
                Material material = item.GetComponent<Material>();
                if (material != null)
                {
                    List<Material> list;
                    // A category's list is created the first time one of its materials appears.
                    // Within each list, materials keep the order they have in itemList.
                    if (!materialsByCategory.TryGetValue(material.category, out list))
                    {
                        list = new List<Material>();
                        materialsByCategory.Add(material.category, list);
                    }
                    list.Add(material);
                }
            }
        }

        /// <summary>
        /// Returns the first material in the category with the given essence. If none matches, it
        /// returns the category's first material when pickFirstIfNull is set, and null otherwise.
        /// The category must own at least one material, because the dictionary indexer throws for a
        /// missing key.
        /// </summary>
        public Material FindMaterial(MaterialCategory categ, MaterialEssence essence, bool pickFirstIfNull)
        {
            List<Material> materialList = MaterialsByCategory[categ];

            foreach (Material material in materialList)
            {
                if (material.essence == essence)
                {
                    return material;
                }
            }

            if (pickFirstIfNull)
            {
                return materialList[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the first group whose buildings contain this building, compared with ==, or null
        /// if no group does. The nullable return type lets this struct group signal that nothing
        /// was found.
        /// </summary>
        public BuildingGroup? GetGroup(Building.Building building)
        {
            foreach(BuildingGroup group in buildingList.groups)
            {
                foreach(Building.Building otherBuilding in group.buildings)
                {
                    if(otherBuilding == building)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first TraitData matching the trait, or null if none
        /// matches.
        /// </summary>
        public TraitData GetTraitData(Villager.Trait trait)
        {
            foreach(TraitData data in traitDatas)
            {
                if(data.trait == trait)
                {
                    return data;
                }
            }

            return null;
        }
    }
}

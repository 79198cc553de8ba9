/*
 * Base class for buildings that produce items. Subclasses supply the product entities, the
 * quantities produced per iteration with their source position, and whether the building is
 * active. The base class turns the products into items and requests one storage unit per product.
 */
using UnityEngine;
using Jalmeria.Map;
using Jalmeria.Recipe;
using Jalmeria.Item;
using Jalmeria.Village;
using Jalmeria.Item.Material;

namespace Jalmeria.Building
{
    [RequireComponent(typeof(Building))]
    public abstract class FarmingBuilding : MonoBehaviour
    {
        public SkillRequirement skillRequirement;
        public string inactiveMessageKey;
        public string actionButtonKey;

        /// <summary>
        /// EventRef marks the string as an FMOD event path for the editor.
        /// </summary>
        [FMODUnity.EventRef]
        //The sound linked with the action performed by the building.
        public string farmSound;

        public abstract ItemOnMap[] GetProducts();
        public abstract int[] GetIterationQuantities(out Vector2I sourcePosition);
        public abstract bool IsActive();

        public Item.Item[] GetProductItems()
        {
            // The items keep the same order as GetProducts.
            ItemOnMap[] productsOnMap = GetProducts();
            Item.Item[] products = new Item.Item[productsOnMap.Length];
            for (int i = 0; i < products.Length; i++)
            {
                products[i] = productsOnMap[i].item;
            }
            return products;
        }

        public string GetSound()
        {
            return farmSound;
        }

        public SkillRequirement GetSkillRequirement()
        {
            return skillRequirement;
        }

        public int[] GetQuantitiesForStorage()
        {
            return Utility.InitArray(GetProducts().Length, 1);
        }
    }
}

/*
 * Answers stock questions for crafting, planting and building from plain lists of item instances.
 * It groups instances per item into AvailableItemInfo entries, checks whether material
 * requirements are met and consumes quantities from those groups. It also looks up recipes,
 * groups, tool categories and material attribute values. The usual order is to gather groups with
 * FindAvailableItems or FilterItems, test them, and then pass the same groups to ConsumeItems,
 * which changes both the instances and the group lists.
 */
using System.Collections.Generic;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Material;
using Jalmeria.Village;
using UnityEngine;
using Material = Jalmeria.Item.Material.Material;

namespace Jalmeria.Recipe
{
    public static class RecipeUtility
    {
        /// <summary>
        /// For a specific item, the result has exactly one entry, possibly with quantity 0. For a
        /// category, it has one entry per material of that category in database order, including
        /// materials with no stock.
        /// </summary>
        public static List<AvailableItemInfo> FindAvailableItems(List<ItemInstance> itemInstances, MaterialRequirement matReq)
        {
            List<AvailableItemInfo> list = new List<AvailableItemInfo>();
            if (matReq.referenceItem)
            {
                list.Add(FindAvailableItems(itemInstances, matReq.item));
            }
            else
            {
                List<Material> materials = Database.Instance.MaterialsByCategory[matReq.category];
                using (List<Material>.Enumerator enumerator = materials.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Material material = enumerator.Current;
                        // Each material is matched through the Item component on the same object.
                        list.Add(FindAvailableItems(itemInstances, material.GetComponent<Item.Item>()));
                    }
                }
            }
            return list;
        }

        private static AvailableItemInfo NewAvailableItemInfo(Item.Item item)
        {
            return new AvailableItemInfo
            {
                item = item,
                instances = new List<ItemInstance>(),
                quantity = 0
            };
        }

        /// <summary>
        /// Makes a single pass and keeps instances whose item equals the given one and whose
        /// MapEntity is not marked for destroy. For example, stacks of 3 and 5 plus a marked stack
        /// of 2 give quantity 8 with two instances. Every instance of the item must carry a
        /// MapEntity.
        /// </summary>
        public static AvailableItemInfo FindAvailableItems(List<ItemInstance> itemInstances, Item.Item item)
        {
            AvailableItemInfo availableItemInfo = NewAvailableItemInfo(item);
            using (List<ItemInstance>.Enumerator enumerator = itemInstances.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    ItemInstance itemInstance = enumerator.Current;
                    if (itemInstance.item == item && !itemInstance.GetComponent<MapEntity>().MarkedForDestroy)
                    {
                        availableItemInfo.instances.Add(itemInstance);
                        availableItemInfo.quantity += itemInstance.Quantity;
                    }
                }
            return availableItemInfo;
        }

        /// <summary>
        /// Builds one entry per distinct item, in order of first appearance; a null group keeps
        /// every instance. Unlike FindAvailableItems, instances marked for destroy are not skipped.
        /// </summary>
        public static List<AvailableItemInfo> FilterItems(List<ItemInstance> itemInstances, ItemGroup itemGroup)
        {
            List<AvailableItemInfo> list = new List<AvailableItemInfo>();
            using (List<ItemInstance>.Enumerator enumerator = itemInstances.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    ItemInstance itemInstance = enumerator.Current;
                    if (itemGroup == null || itemInstance.item.group == itemGroup)
                    {
                        Add(list, itemInstance);
                    }
                }
            return list;
        }

        /// <summary>
        /// Applies the same group filter as FilterItems, but returns the matching instances
        /// themselves without merging them per item.
        /// </summary>
        public static List<ItemInstance> FilterItemsIndividually(List<ItemInstance> itemInstances, ItemGroup itemGroup)
        {
            List<ItemInstance> list = new List<ItemInstance>();
            using (List<ItemInstance>.Enumerator enumerator = itemInstances.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    ItemInstance itemInstance = enumerator.Current;
                    if (itemGroup == null || itemInstance.item.group == itemGroup)
                    {
                        list.Add(itemInstance);
                    }
                }
            return list;
        }

        /// <summary>
        /// Groups per item the instances that satisfy the requirement, so a category requirement
        /// yields only materials that are actually in stock, unlike FindAvailableItems.
        /// </summary>
        public static List<AvailableItemInfo> FilterItems(List<ItemInstance> itemInstances, MaterialRequirement matReq)
        {
            List<AvailableItemInfo> list = new List<AvailableItemInfo>();
            using (List<ItemInstance>.Enumerator enumerator = itemInstances.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    ItemInstance itemInstance = enumerator.Current;
                    if (IsCompliant(itemInstance, matReq))
                    {
                        Add(list, itemInstance);
                    }
                }
            return list;
        }

        /// <summary>
        /// Keeps instances whose item object carries a component of type T, grouped per item.
        /// </summary>
        public static List<AvailableItemInfo> FilterItems<T>(List<ItemInstance> itemInstances)
        {
            List<AvailableItemInfo> list = new List<AvailableItemInfo>();
            using (List<ItemInstance>.Enumerator enumerator = itemInstances.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    ItemInstance itemInstance = enumerator.Current;
                    if (itemInstance.item.GetComponent<T>() != null)
                    {
                        Add(list, itemInstance);
                    }
                }
            return list;
        }

        /// <summary>
        /// Merges one instance into the entry for its item and adds the instance's quantity to that
        /// entry's total.
        /// </summary>
        private static void Add(List<AvailableItemInfo> list, ItemInstance itemInstance)
        {
            AvailableItemInfo availableItemInfo = GetAvailableItemInfo(list, itemInstance.item);
            availableItemInfo.instances.Add(itemInstance);
            availableItemInfo.quantity += itemInstance.Quantity;
        }

        /// <summary>
        /// Linear search using Equals on the item, so building a list of n distinct items takes on
        /// the order of n² comparisons. A missing entry is created at quantity 0 and appended to
        /// the list.
        /// </summary>
        private static AvailableItemInfo GetAvailableItemInfo(List<AvailableItemInfo> list, Item.Item item)
        {
            foreach (AvailableItemInfo current in list)
            {
                if (current.item.Equals(item))
                {
                    return current;
                }
            }
            AvailableItemInfo availableItemInfo = new AvailableItemInfo
            {
                item = item,
                quantity = 0,
                instances = new List<ItemInstance>()
            };
            list.Add(availableItemInfo);
            return availableItemInfo;
        }

        public static bool IsCompliant(ItemInstance itemInstance, MaterialRequirement matReq)
        {
            return IsCompliant(itemInstance.item, matReq);
        }

        /// <summary>
        /// A specific-item requirement matches only that item. A category requirement matches any
        /// item whose Material component has that category, and items without a Material component
        /// never match.
        /// </summary>
        public static bool IsCompliant(Item.Item item, MaterialRequirement matReq)
        {
            if (matReq.referenceItem)
            {
                return item.Equals(matReq.item);
            }
            Material material = item.GetComponent<Material>();
            return material != null && material.category.Equals(matReq.category);
        }

        /// <summary>
        /// Totals the Quantity of the given instances; an empty list gives 0.
        /// </summary>
        public static int SumUpQuantities(List<ItemInstance> itemInstances)
        {
            int total = 0;
            foreach (ItemInstance current in itemInstances)
            {
                total += current.Quantity;
            }
            return total;
        }

        public static int SumUpQuantities(List<AvailableItemInfo> itemInfos)
        {
            int total = 0;
            foreach (AvailableItemInfo current in itemInfos)
            {
                total += current.quantity;
            }
            return total;
        }

        /// <summary>
        /// Takes units from the front instance first and drops it once it is empty, until the
        /// request is met or the group's recorded quantity is used up. It returns the part not
        /// covered: asking for 10 from stacks of 4 and 3 empties both and returns 3. The loop
        /// relies on itemInfo.quantity staying equal to the sum of its instances' quantities.
        /// </summary>
        public static int ConsumeItems(AvailableItemInfo itemInfo, int quantity)
        {
            while (quantity > 0 && itemInfo.quantity > 0)
            {
                ItemInstance itemInstance = itemInfo.instances[0];
                int consumed = Mathf.Min(quantity, itemInstance.Quantity);
                itemInstance.ReduceQuantity(consumed);
                quantity -= consumed;
                itemInfo.quantity -= consumed;
                if (itemInstance.Quantity <= 0)
                {
                    itemInfo.instances.RemoveAt(0);
                }
            }
            return quantity;
        }

        /// <summary>
        /// Works through the groups in order and removes each one from the list once its quantity
        /// reaches zero, then returns what is still missing. For example, needing 5 from groups of
        /// 2 and 6 removes the first group, leaves the second at 3 and returns 0.
        /// </summary>
        public static int ConsumeItems(List<AvailableItemInfo> itemInfos, int quantity)
        {
            while (quantity > 0 && itemInfos.Count > 0)
            {
                quantity = ConsumeItems(itemInfos[0], quantity);
                if (itemInfos[0].quantity <= 0)
                {
                    itemInfos.RemoveAt(0);
                }
            }
            return quantity;
        }

        /// <summary>
        /// Instantiates the product item's map entity and sets the ItemOnMap quantity; an item
        /// named Plank with quantity 4 is named "Plank x4".
        /// </summary>
        public static ItemOnMap InstantiateProduct(CraftProduct product)
        {
            ItemOnMap itemOnMap = Object.Instantiate<MapEntity>(product.item.mapEntity).GetComponent<ItemOnMap>();
            itemOnMap.Quantity = product.quantity;
            itemOnMap.name = product.item.name + " x"+product.quantity;
            return itemOnMap;
        }

        /// <summary>
        /// Returns 0 for a null material or for an attribute that the essence's group does not
        /// list. Otherwise, it returns the value at the matching index, so attributeValues must
        /// follow the order of the group's attributes.
        /// </summary>
        public static float GetAttributeValue(Material material, string attributeName)
        {
            if (material == null)
            {
                return 0f;
            }
            int attributeIndex = GetAttributeIndex(material, attributeName);
            if (attributeIndex == -1)
            {
                return 0f;
            }
            return material.essence.attributeValues[attributeIndex];
        }

        /// <summary>
        /// Finds the first attribute whose name equals attributeName exactly, which is
        /// case-sensitive. Returns -1 when the essence, its group or a match is missing.
        /// </summary>
        public static int GetAttributeIndex(Material material, string attributeName)
        {
            if (material.essence == null || material.essence.group == null)
            {
                return -1;
            }
            for (int i = 0; i < material.essence.group.attributes.Length; i++)
            {
                if (material.essence.group.attributes[i].name.Equals(attributeName))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null when nothing is equipped; an equipped item must carry a Tool component.
        /// </summary>
        public static ToolCategory GetEquippedToolCategory(Villager villager)
        {
            ItemInstance equippedTool = villager.EquippedTool;
            if (equippedTool == null)
            {
                return null;
            }
            return equippedTool.item.GetComponent<Tool>().category;
        }

        /// <summary>
        /// Takes the calculations named attributeName, picks the entry at the selector's index and,
        /// when that entry asks for it, adds the selected material's attribute value truncated to
        /// int. For example, an amount of 5 plus a value of 2.7 gives 7.
        /// </summary>
        public static int GetBarAmount(string attributeName, RequiredMaterialSelector selector, AttributeCalculations[] attributeCalculations)
        {
            AttributeCalculation attributeCalculation = RecipeUtility.GetAttributeCalculation(attributeCalculations, attributeName).calculations[selector.index];
            int amount = attributeCalculation.amount;
            if (attributeCalculation.addMaterialAttribute)
            {
                amount += (int)RecipeUtility.GetAttributeValue(selector.GetSelectedFrame().GetItemInfo().item.GetComponent<Material>(), attributeName);
            }
            return amount;
        }

        /// <summary>
        /// Throws when no entry has that name, so every attribute passed to GetBarAmount needs a
        /// matching entry.
        /// </summary>
        private static AttributeCalculations GetAttributeCalculation(AttributeCalculations[] attributeCalculations, string attributeName)
        {
            foreach (AttributeCalculations attrCalcs in attributeCalculations)
            {
                if (attrCalcs.attributeName.Equals(attributeName))
                {
                    return attrCalcs;
                }
            }
            throw new System.Exception("No AttributeCalculations found with name \"" + attributeName);
        }
        
        /// <summary>
        /// Localizes the item's name for a specific-item requirement and the category's name
        /// otherwise.
        /// </summary>
        public static string GetRequiredElementName(MaterialRequirement matReq)
        {
            return (matReq.referenceItem) ? LocalizationManager.Instance.GetKey(matReq.item.name, LocalizationManager.TranslationCateg.Item): LocalizationManager.Instance.GetKey(matReq.category.name, LocalizationManager.TranslationCateg.MatCateg);
        }
        /// <summary>
        /// Buckets recipes by their product's item group and keeps the input order inside each
        /// bucket.
        /// </summary>
        public static Dictionary<ItemGroup, List<CraftRecipe>> Group(List<CraftRecipe> recipes)
        {
            Dictionary<ItemGroup, List<CraftRecipe>> dictionary = new Dictionary<ItemGroup, List<CraftRecipe>>();
            foreach (CraftRecipe recipe in recipes){
                ItemGroup group = recipe.product.item.group;
                List<CraftRecipe> list;
                if (!dictionary.TryGetValue(group, out list))
                {
                    list = new List<CraftRecipe>();
                    dictionary[group] = list;
                }
                list.Add(recipe);
            }
            return dictionary;
        }

        /// <summary>
        /// Buckets buildings the same way, taking each building's group from the database.
        /// </summary>
        public static Dictionary<BuildingGroup, List<Building.Building>> Group(List<Building.Building> buildings)
        {
            Dictionary<BuildingGroup, List<Building.Building>> dictionary = new Dictionary<BuildingGroup, List<Building.Building>>();
            foreach (Building.Building building in buildings){
                BuildingGroup group = Database.Instance.GetGroup(building).Value;
                List<Building.Building> list;
                if (!dictionary.TryGetValue(group, out list))
                {
                    list = new List<Building.Building>();
                    dictionary[group] = list;
                }
                list.Add(building);
            }
            return dictionary;
        }

        /// <summary>
        /// Scans every database recipe list and group and keeps the recipes whose workshop prefab
        /// is this workshop's prefab and which the village has unlocked; the result follows
        /// database order.
        /// </summary>
        public static List<CraftRecipe> GetWorkshopRecipes(Building.Workshop workshop)
        {
            List<CraftRecipe> list = new List<CraftRecipe>();
            CraftRecipeList[] craftRecipeLists = Database.Instance.craftRecipeLists;
            foreach (CraftRecipeList craftRecipeList in craftRecipeLists)
            {
                CraftRecipeGroup[] groups = craftRecipeList.groups;
                foreach (CraftRecipeGroup craftRecipeGroup in groups)
                {
                    CraftRecipe[] recipes = craftRecipeGroup.recipes;
                    foreach (CraftRecipe craftRecipe in recipes)
                    {
                        if (craftRecipe.workshopRequirement.workshopPrefab == workshop.WorkshopPrefab && Jalmeria.Village.Village.Instance.unlocksManager.IsUnlocked(craftRecipe))
                        {
                            list.Add(craftRecipe);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Searches the recipe lists behind the craft tab's group buttons and returns the first
        /// recipe that produces the item, together with its button, or null when none does.
        /// </summary>
        public static CraftableItemInfo GetCraftableItemInfo(Item.Item item)
        {
            CraftGroupButton[] allCraftGroupButtons = UIManager.Instance.craftTabContent.craftGroupButtons;
            foreach (CraftGroupButton craftGroupButton in allCraftGroupButtons)
            {
                CraftRecipeGroup[] groups = craftGroupButton.craftRecipeList.groups;
                foreach (CraftRecipeGroup craftRecipeGroup in groups)
                {
                    CraftRecipe[] recipes = craftRecipeGroup.recipes;
                    foreach (CraftRecipe recipe in recipes)
                    {
                        if (recipe.product.item == item)
                        {
                            CraftableItemInfo result = new CraftableItemInfo();
                            result.button = craftGroupButton;
                            result.recipe = recipe;
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when at least one available group alone reaches the required quantity;
        /// stocks of different materials in a category are not added together. For example, needing
        /// 5 with two materials holding 3 and 4 units gives false.
        /// </summary>
        public static bool IsMaterialRequirementMet(List<ItemInstance> itemInstances, MaterialRequirement materialRequirement)
        {
            List<AvailableItemInfo> availableItemInfos = FindAvailableItems(itemInstances, materialRequirement);
            foreach (AvailableItemInfo availableItemInfo in availableItemInfos)
            {
                if (availableItemInfo.quantity >= materialRequirement.quantity)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every requirement must pass, and an empty list of requirements returns true.
        /// </summary>
        public static bool AreMaterialRequirementsMet(List<ItemInstance> itemInstances, IList<MaterialRequirement> materialRequirements)
        {
            foreach (MaterialRequirement materialRequirement in materialRequirements)
            {
                if (!IsMaterialRequirementMet(itemInstances, materialRequirement))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

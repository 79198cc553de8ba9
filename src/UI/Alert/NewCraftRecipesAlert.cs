/*
 * Shows newly unlocked craft recipes grouped by item group: one container per group, topped with
 * that group's craft-tab icon and holding one frame per recipe. The badge shows the total number
 * of new recipes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.EventReport;
using Jalmeria.UI.Craft;
using Jalmeria.Recipe;
using Jalmeria.Item;

namespace Jalmeria.UI.Alert
{
	public class NewCraftRecipesAlert: AbstractAlert
	{
        public GameObject recipeGroupListContainer;

        public GameObject groupContainerPrefab;

        public ItemTypeFrame itemTypeFramePrefab;

        public NewCraftRecipesReport report;

        public override void InitContent()
        {
            // Recipes are grouped by item group first, so each group's container is created only
            // once.
            Dictionary<ItemGroup, List<CraftRecipe>> groupedRecipes = RecipeUtility.Group(report.newRecipes);
            foreach (ItemGroup itemGroup in groupedRecipes.Keys)
            {
                GameObject groupContainer = Instantiate(groupContainerPrefab, recipeGroupListContainer.transform, false);
                // The group icon comes from the group's button in the craft tab, so that tab must
                // have a button for every group that appears.
                groupContainer.GetComponentInChildren<Image>().sprite = UIManager.Instance.craftTabContent.GetCraftGroupButton(itemGroup).GetComponent<CraftGroupButton>().defaultIcon;
                foreach (CraftRecipe craftRecipe in groupedRecipes[itemGroup])
                {
                    ItemTypeFrame itemTypeFrame = Instantiate(itemTypeFramePrefab, groupContainer.transform, false);
                    // Each frame shows the recipe's product item rather than the recipe itself.
                    itemTypeFrame.SetItem(craftRecipe.product.item);
                }
            }
            SetQuantity(report.newRecipes.Count);
        }
    }
}

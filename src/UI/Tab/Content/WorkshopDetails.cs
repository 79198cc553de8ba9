/*
 * Lists what a workshop can craft: SetData clears the container, then adds one CraftRecipeLink per
 * recipe returned by RecipeUtility, pointing at the recipe's product item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Recipe;
using Jalmeria.Building;

namespace Jalmeria.UI.Tab.Content
{
  public class WorkshopDetails : MonoBehaviour
  {
    public GameObject recipeListContainer;
    public CraftRecipeLink craftRecipeLinkPrefab;

    public void SetData(Workshop workshop)
    {
      // Cleared first, so calling SetData again replaces the list instead of appending to it.
      Utility.RemoveAllChildren(recipeListContainer);

      List<CraftRecipe> workshopRecipes = RecipeUtility.GetWorkshopRecipes(workshop);

      foreach (CraftRecipe workshopRecipe in workshopRecipes)
      {
        CraftRecipeLink recipeLink = Instantiate(craftRecipeLinkPrefab, recipeListContainer.transform, false);

        recipeLink.SetItem(workshopRecipe.product.item);
      }
    }
  }
}

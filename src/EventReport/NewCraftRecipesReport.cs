/*
 * Report carrying the list of newly gained crafting recipes.
 */
using System.Collections.Generic;
using Jalmeria.Recipe;

namespace Jalmeria.EventReport
{
	public class NewCraftRecipesReport : AbstractReport
	{
        public List<CraftRecipe> newRecipes;

	}
}

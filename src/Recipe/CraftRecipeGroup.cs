using System;

namespace Jalmeria.Recipe
{
    /// <summary>
    /// Recipes listed together in a craft recipe list.
    /// </summary>
    [Serializable]
    public class CraftRecipeGroup
    {
        public CraftRecipe[] recipes;
    }
}

/*
 * A craft recipe that adds per-attribute calculations to the base recipe data.
 */
namespace Jalmeria.Recipe
{
    public class ToolCraftRecipe : CraftRecipe
    {
        public AttributeCalculations[] attributeCalculations;
    }
}

/*
 * Plain holder that pairs a craft recipe with a group button. It has no logic.
 */
using Jalmeria.Recipe;

namespace Jalmeria.UI.Craft
{
    public class CraftableItemInfo
    {
        public CraftGroupButton button;
        public CraftRecipe recipe;
    }
}

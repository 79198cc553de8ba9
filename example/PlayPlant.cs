using System.Linq;
using Jalmeria.Map;
using Jalmeria.Recipe;
using Jalmeria.UI.Plant;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>The plant tab's item chosen: the tab opens on its default group and the plant tool is selected.</summary>
        public static PlantTabContent OpenPlantTab()
        {
            TabSelector selector = Scenes.Find<TabSelector>();
            if (selector.SelectedTabItem != Content.PlantTabItem)
            {
                selector.SelectedTabItem = Content.PlantTabItem;
            }
            Engine.PlayFrames(2);
            return Scenes.Find<PlantTabContent>();
        }

        /// <summary>A group button of the plant tab clicked; a null list is the harvest soil group.</summary>
        public static void SelectPlantGroup(PlantRecipeList list)
        {
            PlantTabContent tab = Scenes.Find<PlantTabContent>();
            (list == null ? tab.harvestSoilButton : tab.plantGroupButtons.First(b => b.plantRecipeList == list)).Click();
            Engine.PlayFrame();
        }

        /// <summary>The recipe button of the plant that consumes the item clicked, in its group, unless already selected.</summary>
        public static void SelectPlantRecipe(string item)
        {
            PlantRecipe recipe = Content.PlantRecipes[item];
            PlantTabContent tab = Scenes.Find<PlantTabContent>();
            SelectPlantGroup(new[] { Content.Crops, Content.Trees, Content.Soils }.First(l => l.recipes.Contains(recipe)));
            if (tab.GetSelectedPlantEntityToGrow() != recipe.youngPlant)
            {
                tab.recipeListContainer.GetComponentsInChildren<PlantRecipeButton>().First(b => b.Recipe == recipe).Click();
                Engine.PlayFrame();
            }
        }

        /// <summary>
        /// The pointer moved onto the cell, clicked it with the button, then left it, with frames
        /// between: the plant tool shows its ghost there and plants on a valid left click.
        /// </summary>
        public static void PlantAt(Vector2I position, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            MapCell cell = Village.Village.Instance.levelMap.GetCell(position);
            cell.OnPointerEnter(new PointerEventData(null));
            Engine.PlayFrame();
            cell.OnPointerDown(new PointerEventData(null) { button = button });
            Engine.PlayFrame();
            cell.OnPointerExit(new PointerEventData(null));
            Engine.PlayFrames(30);
        }
    }
}

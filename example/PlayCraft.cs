using System.Linq;
using Jalmeria.Item;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Material;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>The craft tab's item chosen: the tab opens on its default group and the craft tool is selected.</summary>
        public static CraftTabContent OpenCraftTab()
        {
            TabSelector selector = Scenes.Find<TabSelector>();
            if (selector.SelectedTabItem != Content.CraftTabItem)
            {
                selector.SelectedTabItem = Content.CraftTabItem;
            }
            Engine.PlayFrames(2);
            return Scenes.Find<CraftTabContent>();
        }

        /// <summary>The craft tab's group button of the recipe list clicked.</summary>
        public static void ClickCraftGroup(CraftRecipeList list)
        {
            Scenes.Find<CraftTabContent>().craftGroupButtons.First(b => b.craftRecipeList == list).Click();
            Engine.PlayFrame();
        }

        /// <summary>The recipe button of that product clicked in the craft tab's list (a click on the selected one deselects it).</summary>
        public static void ClickCraftRecipe(string product)
        {
            Scenes.Find<CraftTabContent>().recipeListContainer.GetComponentsInChildren<CraftRecipeButton>().First(b => b.Recipe == Content.CraftRecipes[product]).Click();
            Engine.PlayFrame();
        }

        /// <summary>The craft tab opened on the recipe of that product, as a link to it does: its group, then the recipe, kept selected.</summary>
        public static CraftTabContent SelectCraftRecipe(string product)
        {
            CraftTabContent tab = OpenCraftTab();
            tab.SelectCraftableItem(RecipeUtility.GetCraftableItemInfo(Content.Items[product]));
            Engine.PlayFrame();
            return tab;
        }

        /// <summary>The next button of a material requirement's selector clicked until it shows that item.</summary>
        public static void SelectCraftMaterial(int requirement, string item)
        {
            RequiredMaterialSelector selector = Scenes.Find<CraftTabContent>().requiredElementMaterialList.GetComponentsInChildren<RequiredMaterialSelector>()[requirement];
            for (int i = 0; i < 20 && selector.GetSelectedFrame().GetItemInfo().item.name != item; i++)
            {
                selector.SelectNext();
            }
        }

        /// <summary>The craft button clicked, then frames until its bar has filled and the product has flown to the stock.</summary>
        public static void Craft()
        {
            Scenes.Find<CraftTabContent>().Craft(true);
            Engine.PlayFrames(10);
            Engine.PlayUntil(() => InteractionManager.Instance.UIInteractionPermitted, 2000);
            Engine.PlayFrames(150);
        }

        /// <summary>The selected villager's tool slot clicked: the list of the other tools opens.</summary>
        public static ToolList OpenToolList()
        {
            Content.ToolList.gameObject.SetActive(true);
            Engine.PlayFrame();
            return Content.ToolList;
        }

        /// <summary>The tool list's entry of that tool instance clicked: the selected villager equips it.</summary>
        public static void EquipFromToolList(ItemInstance tool)
        {
            OpenToolList().list.GetComponentsInChildren<ToolListItem>().First(i => i.ItemInstance == tool).OnPointerClick(new PointerEventData(null));
            Engine.PlayFrame();
        }

        /// <summary>A tool frame dragged from its place and dropped on the selected villager's tool slot.</summary>
        public static void DropOnToolSlot(DraggableItemFrame frame)
        {
            EquippedToolDroppable slot = (EquippedToolDroppable)VillagerSelector.Instance.selectedVillagerPanel.toolItemFrame;
            PointerEventData drag = new PointerEventData(null) { pointerDrag = frame.gameObject };
            frame.OnPointerDown(drag);
            frame.OnBeginDrag(drag);
            frame.OnDrag(drag);
            slot.OnDrop(drag);
            frame.OnEndDrag(drag);
            Engine.PlayFrame();
        }
    }
}

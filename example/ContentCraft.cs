using System.Collections.Generic;
using System.Linq;
using Jalmeria.Item;
using Jalmeria.Map;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Build;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Material;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;
using Part = Jalmeria.Map.Physics.Physics.FloorPartEnum;

namespace Jalmeria.Example
{
    /// <summary>
    /// The craft's part: rope from reed fibre, and stone tools from a wooden handle and a stone
    /// head, whose uses come from the solidity of the materials chosen. The pickaxe needs a
    /// beginner crafter, the hammer a workshop. The craft tab lists them in two groups. The
    /// villagers' part: the selected villager's tool slot with the tool list, and the character
    /// window with the villager's skills.
    /// </summary>
    public static partial class Content
    {
        /// <summary>The craft recipes by product name: Rope, Stone Axe, Stone Pickaxe, Stone Hammer.</summary>
        public static Dictionary<string, CraftRecipe> CraftRecipes;
        /// <summary>The craft tab's item under the tab selector: opens the tab with the craft tool.</summary>
        public static TabItem CraftTabItem;
        /// <summary>The list of tools to equip, under the selected villager's panel.</summary>
        public static ToolList ToolList;

        /// <summary>A crafted tool's uses for each point of strength its materials give.</summary>
        public const int ToolStrengthMultiplier = 4;
        /// <summary>Stars of a tool strength bar, two points each.</summary>
        public const int ToolStrengthStars = 5;

        static partial void BuildCraftRecipes()
        {
            CraftRecipes = new Dictionary<string, CraftRecipe>();
            ItemGroup materials = Items["Oak Log"].group;
            ItemGroup tools = Items["Stone Axe"].group;
            Item.Item rope = NewItem("Rope", materials);
            rope.mapEntity = Entity<MapEntity>("Rope", 1, Part.Ground, go =>
            {
                ItemOnMap onMap = go.AddComponent<ItemOnMap>();
                onMap.item = rope;
                onMap.quantity = 1;
                Simple(go);
            });

            CraftRecipe ropeRecipe = Recipe<CraftRecipe>("Rope", 1, 0, new MaterialRequirement { referenceItem = true, item = Items["Reed Fiber"], quantity = 2 });
            CraftRecipe axe = ToolRecipe("Stone Axe", 2, 0);
            CraftRecipe pickaxe = ToolRecipe("Stone Pickaxe", 2, 1);
            CraftRecipe hammer = ToolRecipe("Stone Hammer", 2, 0);
            hammer.workshopRequirement.workshopPrefab = Buildings["Workshop"].GetComponent<Building.Workshop>();

            CraftRecipeLists = new[]
            {
                RecipeList("Tools", new[] { axe, pickaxe, hammer }),
                RecipeList("Materials", new[] { ropeRecipe }),
            };
        }

        /// <summary>
        /// A tool from one wood (the handle: its solidity) and one stone (the head: one more than
        /// its solidity).
        /// </summary>
        private static ToolCraftRecipe ToolRecipe(string product, int hours, int crafting)
        {
            ToolCraftRecipe recipe = Recipe<ToolCraftRecipe>(product, hours, crafting,
                new MaterialRequirement { category = categories["Wood"], quantity = 1 },
                new MaterialRequirement { category = categories["Stone"], quantity = 1 });
            recipe.attributeCalculations = new[]
            {
                new AttributeCalculations
                {
                    attributeName = StructureAttribute,
                    calculations = new[] { Calculation(0, true), Calculation(1, true) },
                },
            };
            return recipe;
        }

        private static T Recipe<T>(string product, int hours, int crafting, params MaterialRequirement[] materials) where T : CraftRecipe
        {
            T recipe = Scenes.Prefab<T>(product + " Recipe", r =>
            {
                r.icon = Blank;
                r.requiredTime = hours;
                r.skillRequirement = new SkillRequirement { skill = Skills["Crafting"], minLevel = crafting };
                r.materialRequirements = materials;
                r.product = new CraftProduct { item = Items[product], quantity = 1 };
                r.workshopRequirement = new WorkshopRequirement();
            });
            CraftRecipes[product] = recipe;
            return recipe;
        }

        private static CraftRecipeList RecipeList(string name, CraftRecipe[] recipes)
        {
            return Scenes.Prefab<CraftRecipeList>(name + " Recipes", l => l.groups = new[] { new CraftRecipeGroup { recipes = recipes } });
        }

        /// <summary>
        /// The level's craft tab: a group button for each recipe list (tools first, the default),
        /// the craft button with its fill animation, the tool strength bars, and a tab item under
        /// the tab selector that opens the tab with the craft tool.
        /// </summary>
        public static void CraftTab(CraftTabContent tab)
        {
            tab.structureAttributeName = StructureAttribute;
            tab.notEnoughMaterialBackgroundColor = Color.red;
            tab.producedQuantityTweenDuration = 0.3f;
            tab.craftGroupButtons = CraftRecipeLists.Select(list =>
            {
                GameObject go = new GameObject(list.name);
                go.transform.SetParent(tab.transform, false);
                go.AddComponent<Button>();
                go.AddComponent<FMODUnity.StudioEventEmitter>();
                CraftGroupButton button = go.AddComponent<CraftGroupButton>();
                button.craftRecipeList = list;
                button.itemGroup = list.groups[0].recipes[0].product.item.group;
                button.icon = go.AddComponent<Image>();
                button.defaultIcon = button.selectedIcon = Blank;
                return button;
            }).ToArray();
            tab.defaultGroupButton = tab.craftGroupButtons[0];

            // The craft button fills a bar under a growing mask; the craft is done when it has filled.
            GameObject craftButton = UiObject("Craft Button", tab.transform);
            tab.craftButton = craftButton.AddComponent<Button>();
            GameObject anim = UiObject("Craft Button Fill", craftButton.transform);
            anim.AddComponent<Mask>();
            tab.craftButtonAnim = anim.AddComponent<ProgressBarAnim>();
            UiObject("Fill", anim.transform).AddComponent<Image>();

            tab.toolStrengthBarContainer = UiObject("Tool Strength", tab.transform);
            tab.toolStrengthBar = StarBar(tab.toolStrengthBarContainer.transform);
            tab.toolRequiredElementBarPrefab = Scenes.Prefab<ToolRequiredElementBar>("Tool Required Element Bar", b =>
            {
                b.gameObject.AddComponent<Image>();
                b.structureBar = StarBar(b.transform);
            });
            tab.requiredElementMaterialPrefab = Scenes.Prefab<RequiredMaterialSelector>("Required Material Selector", s => s.gameObject.AddComponent<Image>());
            // A locked recipe shows the skill and the workshop that unlock it, in a section of their own.
            tab.unlockRequirementsSection = UiObject("Unlock Requirements", tab.transform);
            tab.unlockRequirementsContainer = UiObject("Requirements", tab.unlockRequirementsSection.transform).transform;
            tab.buildingRequirementPrefab = Scenes.Prefab<BuildingIcon>("Building Requirement Icon", i => i.gameObject.AddComponent<ToolTipDisplayer>());

            TabSelector selector = Scenes.Find<TabSelector>();
            GameObject item = new GameObject("Craft Tab");
            item.transform.SetParent(selector.transform, false);
            CraftTabItem = item.AddComponent<TabItem>();
            CraftTabItem.titleKey = "CraftTabTitle";
            CraftTabItem.content = tab;
            CraftTabItem.mapInteractionTool = Scenes.Find<CraftTool>();
            Scenes.Find<UIManager>().craftTabItem = CraftTabItem;
            Scenes.Find<GameConstants>().toolStrengthMultiplier = ToolStrengthMultiplier;
        }

        /// <summary>
        /// The villager bar's panel of the selected villager: its equipped tool, a slot that takes
        /// a tool dropped on it, and under it the list of the other tools, closed until the slot's
        /// button opens it.
        /// </summary>
        public static void VillagerPanel(VillagerSelector selector)
        {
            GameObject panel = UiObject("Selected Villager", selector.transform);
            selector.selectedVillagerPanel = panel.AddComponent<VillagerPanel>();
            GameObject slot = UiObject("Equipped Tool", panel.transform);
            slot.AddComponent<ToolTipDisplayer>();
            EquippedToolDroppable droppable = slot.AddComponent<EquippedToolDroppable>();
            droppable.allowDrag = true;
            droppable.noItemSprite = Blank;
            selector.selectedVillagerPanel.toolItemFrame = droppable;
            ToolList = UiObject("Tool List", panel.transform).AddComponent<ToolList>();
            ToolList.toolItemGroup = Items["Stone Axe"].group;
            ToolList.gameObject.SetActive(false);
        }

        /// <summary>The character window: an icon for each skill, in the database's order, and a frame for each of two traits.</summary>
        public static void CharacterWindow(CharacterWindow window)
        {
            CharacterDetails details = UiObject("Character Details", window.transform).AddComponent<CharacterDetails>();
            window.characterDetails = details;
            details.skillIcons = Scenes.Parts<SkillIcon>(details, Skills.Count);
            details.traitFrames = Scenes.Parts<TraitFrame>(details, 2);
        }

        private static GameObject UiObject(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static BuildingStarBar StarBar(Transform parent)
        {
            BuildingStarBar bar = UiObject("Strength", parent).AddComponent<BuildingStarBar>();
            Scenes.Parts<Image>(bar, ToolStrengthStars);
            return bar;
        }
    }
}

using System.Linq;
using Jalmeria.Item;
using Jalmeria.UI;
using Jalmeria.UI.Build;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Store;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalmeria.Example
{
    /// <summary>
    /// Housing and storage: the house tab with its homeless list and the dwellings' places shown
    /// on the map, the dwelling details' slots, and the storage window with a button for each
    /// item group.
    /// </summary>
    public static partial class Content
    {
        /// <summary>The house tab's item under the tab selector: opens the tab with the house tool.</summary>
        public static TabItem HouseTabItem;
        /// <summary>Places a dwelling's UI on the map shows; a dwelling with fewer hides the rest.</summary>
        public const int DwellingPlacesOnMap = 4;

        /// <summary>
        /// The level's house tab: an entry for each homeless villager that can be dragged onto a
        /// place of a dwelling's UI on the map; the tab item that opens it with the house tool. Also
        /// the building details' dwelling panel, whose slots take a click or a dragged villager,
        /// and whose villagers can be dragged (the villager bar's buttons too).
        /// </summary>
        public static void HouseTab(HouseTabContent tab)
        {
            // A list entry's background shows its hover; its portrait and tool frame have images of their own.
            tab.homelessVillagerListItemPrefab = Scenes.Prefab<HomelessVillagerListItem>("Homeless Villager", i =>
            {
                i.gameObject.AddComponent<RectTransform>();
                i.gameObject.AddComponent<Image>();
                i.portrait = UiObject("Portrait", i.transform).AddComponent<Image>();
                i.toolItemFrame = UiObject("Tool", i.transform).AddComponent<BasicItemFrame>();
                i.toolItemFrame.itemIcon = UiObject("Icon", i.toolItemFrame.transform).AddComponent<Image>();
                i.toolItemFrame.backgroundImage = UiObject("Background", i.toolItemFrame.transform).AddComponent<Image>();
            });
            Unset(ref tab.homelessVillagerListItemPrefab.hoveredSlot, tab.homelessVillagerListItemPrefab);

            Scenes.Find<UIOnMapManager>().dwellingUIOnMapPrefab = Scenes.Prefab<UIOnMap>("Dwelling UI On Map", u =>
            {
                for (int i = 0; i < DwellingPlacesOnMap; i++)
                {
                    GameObject go = new GameObject("Place " + i);
                    go.transform.SetParent(u.transform, false);
                    DwellingVillagerSlot slot = go.AddComponent<DwellingVillagerSlot>();
                    slot.index = i;
                    slot.portrait = go.AddComponent<SpriteRenderer>();
                }
            });

            // The slot and the villager bar's button are themselves what is dragged; nothing is
            // dropped on them yet.
            DwellingDetails details = UiObject("Dwelling Details", Scenes.Find<BuildingDetails>().transform).AddComponent<DwellingDetails>();
            details.gameObject.SetActive(false);
            details.dwellingSlotPrefab = Scenes.Prefab<DwellingSlot>("Dwelling Slot", s =>
            {
                s.gameObject.AddComponent<RectTransform>();
                s.draggableVillager = s.gameObject.AddComponent<DraggableVillager>();
            });
            Unset(ref details.dwellingSlotPrefab.draggableVillager.destDwellingSlot, details.dwellingSlotPrefab);
            Scenes.Find<BuildingDetails>().dwellingDetails = details;
            Scenes.Find<UIManager>().dwellingDetails = details;
            // A villager's button, 64 wide, selects its villager on a click.
            VillagerButton villagerButton = Scenes.Prefab<VillagerButton>("Villager Button", b =>
            {
                b.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(64, 64);
                b.draggableVillager = b.gameObject.AddComponent<DraggableVillager>();
                b.button = b.gameObject.AddComponent<Button>();
                b.button.onClick.AddListener(b.OnClick);
            });
            Unset(ref villagerButton.draggableVillager.destDwellingSlot, villagerButton);
            VillagerSelector selector = Scenes.Find<VillagerSelector>();
            selector.villagerButtonPrefab = villagerButton;
            // The bar's buttons are laid out in a UI rectangle, where a drop reorders them.
            selector.villagerButtonList = UiObject("Villager Buttons", selector.transform).transform;
            ((RectTransform)selector.villagerButtonList).sizeDelta = new Vector2(640, 64);

            GameObject item = new GameObject("House Tab");
            item.transform.SetParent(Scenes.Find<TabSelector>().transform, false);
            HouseTabItem = item.AddComponent<TabItem>();
            HouseTabItem.titleKey = "HouseTabTitle";
            HouseTabItem.content = tab;
            HouseTabItem.mapInteractionTool = Scenes.Find<HouseTool>();
        }

        /// <summary>The housing preview: green while every villager has a home, red otherwise.</summary>
        public static void HousingPreview(HousingPreview preview)
        {
            preview.colorOK = Color.green;
            preview.colorKO = Color.red;
        }

        /// <summary>The food preview: green when the stock fills everyone, yellow when it gives one each, red below.</summary>
        public static void FoodStockPreview(FoodStockPreview preview)
        {
            preview.colorOK = Color.green;
            preview.colorNeutral = new Color(1f, 0.8f, 0f, 1f);
            preview.colorKO = Color.red;
        }

        /// <summary>A reference that the prefab leaves unset: the part made for it is dropped.</summary>
        private static void Unset<T>(ref T part, Component owner) where T : Component
        {
            if (part != null && part.gameObject != owner.gameObject)
            {
                Object.DestroyImmediate(part.gameObject);
            }
            part = null;
        }

        /// <summary>
        /// The storage window, opened by its key: a button for each item group (all items first,
        /// the default), one for each number key; tools listed one frame each; the stockpile
        /// shortcut that opens the build tab on the storage buildings. Also the warehouse's details
        /// panel, with a frame for each slot.
        /// </summary>
        public static void StorageWindow(StorageWindow window)
        {
            window.shortcut = "StorageWindow";
            ItemGroup[] groups = { null, Items["Oak Log"].group, Items["Berries"].group, Items["Wheat Seeds"].group, Items["Stone Axe"].group };
            window.storeGroupButtons = groups.Select(g =>
            {
                GameObject go = UiObject(g == null ? "All" : g.name, window.transform);
                go.AddComponent<Button>();
                go.AddComponent<FMODUnity.StudioEventEmitter>();
                StoreGroupButton button = go.AddComponent<StoreGroupButton>();
                button.itemGroup = g;
                return button;
            }).ToArray();
            window.defaultGroupButton = window.storeGroupButtons[0];
            window.foodGroupButton = window.storeGroupButtons[2];
            window.toolsItemGroup = Items["Stone Axe"].group;
            // A frame's quantity sits in a box of its own, which an empty frame hides.
            window.storedItemFramePrefab = Scenes.Prefab<StoredItemFrame>("Stored Item Frame", f =>
            {
                f.gameObject.AddComponent<RectTransform>();
                f.gameObject.AddComponent<ToolTipDisplayer>();
                f.quantityText = UiObject("Quantity", UiObject("Quantity Box", f.transform).transform).AddComponent<Text>();
            });
            window.unequippedToolFramePrefab = Scenes.Prefab<UnequippedToolItemFrame>("Unequipped Tool Frame", f => f.gameObject.AddComponent<ToolTipDisplayer>());
            window.buildTabItem = BuildTabItem;
            BuildTabContent build = (BuildTabContent)BuildTabItem.content;
            window.warehousesButton = build.buildingGroupButtons.First(b => b.buildingGroupName == "Storage");

            // A warehouse's details list a frame for each of its slots.
            BuildingDetails details = Scenes.Find<BuildingDetails>();
            details.warehouseDetails = UiObject("Warehouse Details", details.transform).AddComponent<WarehouseDetails>();
            details.warehouseDetails.gameObject.SetActive(false);
            details.warehouseDetails.storedItemFramePrefab = window.storedItemFramePrefab;
        }
    }
}

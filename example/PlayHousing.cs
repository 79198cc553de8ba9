using System.Linq;
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Store;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>
        /// A finished building of that name where it fits nearest the centre: its site placed in
        /// god mode, in which the build tab finishes a site at once; then the tab closed. Null
        /// when none fits.
        /// </summary>
        public static Building.Building FinishedBuilding(string name, System.Func<Vector2I, bool> where = null)
        {
            Vector2I? position = FindSite(name, where);
            if (position == null)
            {
                return null;
            }
            Save.GlobalControl.Instance.godMode = true;
            try
            {
                return PlaceSite(name, position.Value);
            }
            finally
            {
                Save.GlobalControl.Instance.godMode = false;
            }
        }

        /// <summary>The house tab's item chosen: the tab opens with the house tool, the dwellings' places show on the map.</summary>
        public static HouseTabContent OpenHouseTab()
        {
            TabSelector selector = Scenes.Find<TabSelector>();
            if (selector.SelectedTabItem != Content.HouseTabItem)
            {
                selector.SelectedTabItem = Content.HouseTabItem;
            }
            Engine.PlayFrames(2);
            return Scenes.Find<HouseTabContent>();
        }

        /// <summary>The names of the villagers the open house tab lists as homeless.</summary>
        public static string[] HomelessList()
        {
            return Scenes.Find<HouseTabContent>().homelessVillagersList.GetComponentsInChildren<HomelessVillagerListItem>()
                .Select(i => NameOf(i.GetVillager())).ToArray();
        }

        /// <summary>
        /// The house tab opened, then its entry of the villager dragged onto the place of the
        /// dwelling's UI on the map, and dropped there. False when the list has no such entry.
        /// </summary>
        public static bool DragHomelessToPlace(string villager, Dwelling dwelling, int place)
        {
            HouseTabContent tab = OpenHouseTab();
            HomelessVillagerListItem item = tab.homelessVillagersList.GetComponentsInChildren<HomelessVillagerListItem>()
                .FirstOrDefault(i => NameOf(i.GetVillager()) == villager);
            if (item == null)
            {
                return false;
            }
            DwellingVillagerSlot target = dwelling.dwellingUIOnMap.GetComponentsInChildren<DwellingVillagerSlot>(true).First(s => s.index == place);
            PointerEventData drag = new PointerEventData(null) { position = new Vector2(400, 300) };
            item.OnPointerDown(drag);
            item.OnBeginDrag(drag);
            item.OnDrag(drag);
            target.OnPointerEnter(drag);
            item.OnEndDrag(drag);
            Engine.PlayFrame();
            return true;
        }

        /// <summary>The dwelling's details shown, as selecting it shows them: its slots.</summary>
        public static DwellingDetails ShowDwelling(Building.Building dwelling)
        {
            ShowBuildingDetails(dwelling);
            return UIManager.Instance.dwellingDetails;
        }

        /// <summary>The villagers the shown dwelling's slots hold, null for an empty slot.</summary>
        public static string[] SlotVillagers()
        {
            return UIManager.Instance.dwellingDetails.dwellingSlotList.GetComponentsInChildren<DwellingSlot>()
                .Select(s => s.Villager == null ? null : NameOf(s.Villager)).ToArray();
        }

        /// <summary>
        /// A click on the shown dwelling's slot, then on the villager's entry in the list that
        /// opens (every villager but the slot's own, in the village's order). False when the
        /// list has no entry for him.
        /// </summary>
        public static bool ChooseForSlot(int slot, string villager)
        {
            DwellingSlot dwellingSlot = UIManager.Instance.dwellingDetails.GetDwellingSlot(slot);
            dwellingSlot.OnPointerClick(new PointerEventData(null));
            Engine.PlayFrame();
            int index = Village.Village.Instance.Villagers.Where(v => v != dwellingSlot.Villager).Select(NameOf).ToList().IndexOf(villager);
            if (index < 0)
            {
                return false;
            }
            UIManager.Instance.dwellingSlotVillagerList.list.GetComponentsInChildren<DwellingSlotVillagerListItem>()[index].OnPointerClick(new PointerEventData(null));
            Engine.PlayFrame();
            return true;
        }

        /// <summary>
        /// The villager of the shown dwelling's slot dragged and dropped on another of its slots,
        /// or (no target) away from every slot.
        /// </summary>
        public static void DragFromSlot(int slot, int? target)
        {
            DwellingDetails details = UIManager.Instance.dwellingDetails;
            Drag(details.GetDwellingSlot(slot).draggableVillager, target == null ? null : details.GetDwellingSlot(target.Value));
        }

        /// <summary>The villager's button of the villager bar dragged and dropped on the shown dwelling's slot.</summary>
        public static void DragButtonToSlot(string villager, int slot)
        {
            Drag(BarButton(villager).draggableVillager, UIManager.Instance.dwellingDetails.GetDwellingSlot(slot));
        }

        /// <summary>The villager's button of the villager bar dragged along the bar and dropped that many buttons' widths (64) from its start.</summary>
        public static void DragButtonAlongBar(string villager, int widths)
        {
            Drag(BarButton(villager).draggableVillager, null, (Vector2)VillagerSelector.Instance.villagerButtonList.position + new Vector2(64 * widths, 10));
        }

        private static VillagerButton BarButton(string villager)
        {
            return VillagerSelector.Instance.villagerButtonList.GetComponentsInChildren<VillagerButton>().First(b => NameOf(b.GetVillager()) == villager);
        }

        /// <summary>A drag of the villager's object onto the target, dropped at the position, else well away from the list it stands in, so with no reordering.</summary>
        private static void Drag(DraggableVillager dragged, DwellingSlot target, Vector2? drop = null)
        {
            PointerEventData drag = new PointerEventData(null) { position = drop ?? new Vector2(400, 300) };
            dragged.OnPointerDown(new PointerEventData(null));
            dragged.OnBeginDrag(drag);
            dragged.OnDrag(drag);
            target?.OnPointerEnter(drag);
            dragged.OnEndDrag(drag);
            target?.OnPointerExit(drag);
            Engine.PlayFrame();
        }

        /// <summary>The storage window's key pressed: the window opens on the group last chosen.</summary>
        public static StorageWindow OpenStorageWindow()
        {
            StorageWindow window = Scenes.Find<StorageWindow>();
            if (!window.gameObject.activeSelf)
            {
                PressKey(KeyCode.S);
            }
            return window;
        }

        /// <summary>The storage window opened, then its group button for that item group (null: all).</summary>
        public static StorageWindow ClickStoreGroup(ItemGroup group)
        {
            StorageWindow window = OpenStorageWindow();
            window.storeGroupButtons.First(b => b.itemGroup == group).Click();
            Engine.PlayFrame();
            return window;
        }

        /// <summary>What the open storage window lists: each frame's item name and quantity.</summary>
        public static (string item, int quantity)[] StorageList()
        {
            StorageWindow window = Scenes.Find<StorageWindow>();
            return window.itemListContainer.GetComponentsInChildren<StoredItemFrame>()
                .Select(f => (f.itemTooltip.nameText.Key.Substring(f.itemTooltip.nameText.Key.IndexOf('_') + 1), int.Parse(f.quantityText.text)))
                .Concat(window.itemListContainer.GetComponentsInChildren<UnequippedToolItemFrame>()
                .Select(f => (f.ItemInstance.item.name, f.ItemInstance.Quantity))).ToArray();
        }

        /// <summary>The item in each slot of the warehouse, with its quantity; null for an empty slot.</summary>
        public static (string item, int quantity)[] Slots(Warehouse warehouse)
        {
            return warehouse.storageSlots.Select(s => s.itemOnMap == null ? ((string)null, 0) : (s.itemOnMap.item.name, s.itemOnMap.quantity)).ToArray();
        }

        private static string NameOf(Village.Villager villager)
        {
            return villager.name.Replace("(Clone)", "");
        }
    }
}

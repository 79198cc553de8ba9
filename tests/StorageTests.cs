/*
 * Exercises warehouse storage in survival games with seed 1234, so the berry bush, crate and trees
 * sit at known places. Items flying into warehouse slots, the storage window's group filter,
 * window keys, a full stock leaving new kinds on the map, tools kept one per slot and the food
 * preview's counts are each checked through the Play helpers and Content lookups. A warehouse has
 * eight slots, which the slot counts below rely on.
 */
using System;
using System.IO;
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Example;
using Jalmeria.Item;
using Jalmeria.UI;
using Jalmeria.UI.Build;
using Jalmeria.UI.Store;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.Window;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 10: items stored in warehouses within their slots, the storage window, the food preview.</summary>
    public class StorageTests
    {
        /// <summary>
        /// The food group is whatever group the Berries item belongs to, not a group looked up by
        /// name.
        /// </summary>
        private static ItemGroup Foods => Content.Items["Berries"].group;

        [Fact]
        public void HarvestedItemsFlyIntoTheWarehouseAndTheStorageWindowListsThemByGroup()
        {
            Setup.Survival();
            // The error stream is captured for the whole flow. It is restored in finally so a
            // failed assertion cannot leave it redirected, and only then checked to be empty.
            StringWriter errors = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(errors);
            try
            {
                Vector2I bush = Play.FindOnMap("Berry Bush").positionOnMap;
                // The placement filter only accepts sites whose squared distance from the bush is
                // above 16, that is, more than four tiles away.
                Warehouse warehouse = Play.FinishedBuilding("Warehouse", p => p.DistanceSquare(bush) > 16).GetComponent<Warehouse>();
                Play.HarvestFromPanel(bush);
                // Only the first two slots are compared: berries and seeds fill two of the eight
                // slots, leaving the six empty ones counted next.
                Assert.Equal(new[] { ("Berries", 3), ("Berry Bush Seeds", 1) }, Play.Slots(warehouse).Take(2));
                Assert.Equal(6, warehouse.EmptySlotCount);
                Assert.All(Village.Village.Instance.GetItemInstances(), i => Assert.True(i.inWarehouse));

                // Opened by its key on all items, then a group's button, then a group's number key.
                StorageWindow window = Play.OpenStorageWindow();
                Assert.True(window.gameObject.activeSelf);
                Assert.Equal(new[] { ("Berries", 3), ("Berry Bush Seeds", 1) }, Play.StorageList());
                // Filtering by Foods leaves only berries, and that group's button is disabled
                // while it is the shown group.
                Play.ClickStoreGroup(Foods);
                Assert.Equal(new[] { ("Berries", 3) }, Play.StorageList());
                Assert.Equal("ItemGroup_Foods", window.itemGroupTitleText.Key);
                Assert.False(window.storeGroupButtons.First(b => b.itemGroup == Foods).GetComponent<Button>().interactable);
                // The number key switches to the group holding the seeds, and the Foods button
                // becomes clickable again.
                Play.PressKey(KeyCode.Alpha4);
                Assert.Equal(new[] { ("Berry Bush Seeds", 1) }, Play.StorageList());
                Assert.True(window.storeGroupButtons.First(b => b.itemGroup == Foods).GetComponent<Button>().interactable);

                // The warehouse's details show its slots.
                WarehouseDetails details = Play.ShowBuildingDetails(warehouse.GetComponent<Building.Building>()).warehouseDetails;
                StoredItemFrame[] frames = details.storedItemListContainer.GetComponentsInChildren<StoredItemFrame>();
                // Frames with a visible icon give quantities in slot order. The six frames whose
                // quantity parent is hidden match the six empty slots.
                Assert.Equal(new[] { "3", "1" }, frames.Where(f => f.icon.gameObject.activeSelf).Select(f => f.quantityText.text));
                Assert.Equal(6, frames.Count(f => !f.quantityText.transform.parent.gameObject.activeSelf));

                // The stockpile shortcut opens the build tab on the storage buildings.
                window.StockpileShortcutClicked();
                // The tab selection is checked only after two frames have played.
                Engine.PlayFrames(2);
                Assert.Equal(Content.BuildTabItem, Scenes.Find<TabSelector>().SelectedTabItem);
                // Warehouse is the only building listed under storage.
                Assert.Equal(new[] { "Warehouse" }, Scenes.Find<BuildTabContent>().buildingListContainer.GetComponentsInChildren<BuildingButton>().Select(b => b.building.name));
                Play.PressKey(KeyCode.S);
                Assert.False(window.gameObject.activeSelf);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Equal("", errors.ToString());
        }

        [Fact]
        public void AWarehouseTakesTheNearestItemsInItsSlotsAndAFullOneLeavesNewKindsOutside()
        {
            Setup.Survival();
            string[] kinds = { "Oak Log", "Pine Log", "Granite Stone", "Shale Stone", "Malachite Ore", "Cassiterite Ore", "Magnetite Ore", "Clay", "Reed Fiber" };
            foreach (string kind in kinds)
            {
                Play.Bring(kind, 2);
            }
            // Built among nine kinds lying about, it pulls in the eight nearest.
            Warehouse warehouse = Play.FinishedBuilding("Warehouse").GetComponent<Warehouse>();
            // Four hundred frames give the items time to fly in. Two of each of nine kinds fill
            // all eight slots and leave one kind outside.
            Engine.PlayFrames(400);
            Assert.Equal(0, warehouse.EmptySlotCount);
            Assert.True(Scenes.Find<Village.Manager.StockManager>().IsStorageFull());
            ItemInstance[] outside = Village.Village.Instance.GetItemInstances(false).ToArray();
            // Assert.Single checks that exactly one item instance is still outside and returns it.
            string left = Assert.Single(outside).item.name;
            // Both sides are sorted because which kind stays out depends on distance. The
            // comparison only checks that the other eight are stored.
            Assert.Equal(kinds.Except(new[] { left }).OrderBy(k => k), Play.Slots(warehouse).Select(s => s.item).OrderBy(k => k));

            // More of a stored kind joins its slot; more of the one outside joins its stack there.
            string stored = Play.Slots(warehouse)[0].item;
            Play.Bring(stored, 3);
            Play.Bring(left, 3);
            Play.Bring("Wheat", 1);
            // Two brought earlier plus three more gives 5 in the stored kind's slot. The outside
            // kind likewise stacks to 5 on the map.
            Assert.Equal((stored, 5), Play.Slots(warehouse)[0]);
            // Wheat is a new kind with no free slot, so it stays outside. Ordering by quantity
            // puts its 1 ahead of the 5.
            Assert.Equal(new[] { ("Wheat", 1), (left, 5) }, Village.Village.Instance.GetItemInstances(false).Select(i => (i.item.name, i.quantity)).OrderBy(i => i.Item2));
            // A null group lists every item: nine kinds plus wheat make ten frames.
            Assert.Equal(kinds.Length + 1, Play.ClickStoreGroup(null).itemListContainer.GetComponentsInChildren<StoredItemFrame>().Length);
        }

        [Fact]
        public void AStorageCellGivenAheadKeepsTheArrivingItemAsItIsAndAFullStockGivesNone()
        {
            Setup.Survival();
            Village.Manager.StockManager stock = Scenes.Find<Village.Manager.StockManager>();
            Warehouse warehouse = Play.FinishedBuilding("Warehouse").GetComponent<Warehouse>();
            Map.LevelMap map = Village.Village.Instance.levelMap;
            Map.ItemOnMap logs = map.GetEntityComponentAtPos<Map.ItemOnMap>(Play.PlaceOnMap(Content.Items["Oak Log"].mapEntity));
            int quantity = logs.quantity;
            // A cell is requested for the log before it moves, with true as the second argument.
            // The flight is then finished directly into the slot found for that exact item.
            Assert.NotNull(stock.GetStorageCell(logs, true));
            stock.FlyingItemMoveFinished(logs, stock.GetStorageSlotWithExactItemOnMap(logs));
            Engine.PlayFrames(200);
            // The slot holds the log with the quantity it had on the map.
            Assert.Equal(("Oak Log", quantity), Play.Slots(warehouse)[0]);

            // These seven kinds plus the oak log fill all eight slots.
            foreach (string kind in new[] { "Pine Log", "Granite Stone", "Shale Stone", "Malachite Ore", "Cassiterite Ore", "Magnetite Ore", "Clay" })
            {
                Play.Bring(kind, 1);
            }
            Assert.True(stock.IsStorageFull());
            // With every slot taken, a new kind such as wheat gets no cell when false is passed.
            Assert.Null(stock.GetStorageCell(map.GetEntityComponentAtPos<Map.ItemOnMap>(Play.PlaceOnMap(Content.Items["Wheat"].mapEntity)), false));
        }

        [Fact]
        public void ToolsNeverShareASlot()
        {
            Setup.Survival();
            Warehouse warehouse = Play.FinishedBuilding("Warehouse").GetComponent<Warehouse>();
            Play.Bring("Stone Axe", 1);
            Play.Bring("Stone Axe", 1);
            // Empty slots have a null item and are filtered out. Each axe keeps quantity 1 in its
            // own slot.
            Assert.Equal(new[] { ("Stone Axe", 1), ("Stone Axe", 1) }, Play.Slots(warehouse).Where(s => s.item != null));
            // The storage window lists each tool on its own.
            Play.ClickStoreGroup(Content.Items["Stone Axe"].group);
            Assert.Equal(new[] { ("Stone Axe", 1), ("Stone Axe", 1) }, Play.StorageList());
        }

        [Fact]
        public void EachWindowKeyOpensAndClosesItsWindowOnEveryPress()
        {
            Setup.Survival();
            UIManager ui = UIManager.Instance;
            foreach ((KeyCode key, GameObject window) in new[] { (KeyCode.S, ui.storageWindow.gameObject), (KeyCode.K, ui.skillsWindow.gameObject),
                (KeyCode.O, ui.objectivesWindow.gameObject), (KeyCode.J, ui.journalWindow.gameObject) })
            {
                // Four presses per key, each compared with the state read just before it. No
                // starting state is assumed, and every press must flip the window.
                for (int i = 0; i < 4; i++)
                {
                    bool open = window.activeSelf;
                    Play.PressKey(key);
                    Assert.NotEqual(open, window.activeSelf);
                }
            }
        }

        [Fact]
        public void TheFoodPreviewCountsFoodInAndOutOfWarehousesAgainstTheTurnsMeals()
        {
            Setup.Survival();
            FoodStockPreview preview = UIManager.Instance.foodStockPreview;
            // Nothing is in stock yet against three meals per turn, so the count shows the KO
            // colour.
            Assert.Equal(("0", "3"), (preview.currentStockText.text, preview.turnConsumptionText.text));
            Assert.Equal(preview.colorKO, preview.currentStockText.color);

            // Berries lying outside, then in a warehouse with more harvested: only food counts, and
            // berries that joined a slot's stack count once while they fade away.
            Play.HarvestFromPanel(Play.FindOnMap("Berry Bush").positionOnMap);
            // The harvest also drops one seed, yet the preview shows 3: seeds are not food.
            Assert.Equal(1, Play.Stock("Berry Bush Seeds"));
            Assert.Equal("3", preview.currentStockText.text);
            Play.FinishedBuilding("Warehouse");
            Play.HarvestFromPanel(Play.FindOnMap("Berry Bush").positionOnMap);
            int berries = Play.Stock("Berries");
            // Three berries from each of the two harvests make 6.
            Assert.Equal(6, berries);
            Assert.All(Village.Village.Instance.GetItemInstances(), i => Assert.True(i.inWarehouse));
            Assert.Equal(berries.ToString(), preview.currentStockText.text);
            Assert.Equal(preview.colorOK, preview.currentStockText.color);
            // Six food counts as full meals for everyone; the meal and minimum figures are both 3
            // for this team.
            Assert.Equal("Food in stock: " + berries + "\nFull meals for everyone: 3\nMinimum, one each: 3", preview.toolTipText.text);
        }
    }
}

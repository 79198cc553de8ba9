/*
 * Checks harvesting on a seeded survival map. Each test finds an entity by name and harvests it
 * through its details panel, the tooltip or a producing building. It then reads back the stock,
 * the villager's action time, tool wear and what took the entity's place. A harvest that is
 * refused must leave both stock and action time as they were. The two helpers pick the fishing
 * spots in reach of a fishing building and select the villager with the most time left, so
 * production tests do not run out of hours.
 */
using System;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 8, the harvest: trees, plants, crates, fish and animals from the map's panels; the producing buildings.</summary>
    public class HarvestTests
    {
        [Fact]
        public void AVillagerHarvestsABerryBushFromItsDetailsPanelAndTheStockShowsTheBerries()
        {
            Setup.Survival("1234");
            // The villager selected at the start is the one who harvests.
            Villager ada = VillagerSelector.Instance.SelectedVillager;
            MapEntity bush = Play.FindOnMap("Berry Bush");
            Vector2I position = bush.positionOnMap;

            // Setup.Log returns what was logged during the harvest; an empty string means nothing
            // was written.
            string errors = Setup.Log(() => Play.HarvestFromPanel(position));

            Assert.Equal("", errors);
            // One bush gives 3 berries and 1 seed and takes Ada's time from 10 to 9.
            Assert.Equal(3, Play.Stock("Berries"));
            Assert.Equal(1, Play.Stock("Berry Bush Seeds"));
            Assert.Equal(9, ada.actionTime);
            Assert.True(ada.GetProgress(Content.Skills["Farming"]) > 0);
            // The bush is picked bare: the bare bush stands in its place, and nothing is left to harvest twice.
            Assert.True(bush == null);
            // EntitiesByPos holds every entity at a cell, indexed by x then y.
            Assert.Contains(Village.Village.Instance.levelMap.EntitiesByPos[position.x][position.y], e => e.name.StartsWith("Bare Berry Bush"));
        }

        [Fact]
        public void TheTooltipHarvestsWithALeftClickOnlyOnce()
        {
            Setup.Survival("1234");
            Vector2I reeds = Play.FindOnMap("Reeds").positionOnMap;
            Play.Hover(reeds);
            Engine.PlayFrames(50);
            Assert.True(UIManager.Instance.harvestTooltip.gameObject.activeSelf);

            // Two left clicks must give a single harvest: 2 reed fibres and one hour, not twice
            // that.
            Play.ClickCell(reeds, PointerEventData.InputButton.Left);
            Play.ClickCell(reeds, PointerEventData.InputButton.Left);
            Engine.PlayFrames(200);

            Assert.Equal(2, Play.Stock("Reed Fiber"));
            Assert.Equal(9, VillagerSelector.Instance.SelectedVillager.actionTime);
            // The tooltip is closed after the harvest.
            Assert.False(UIManager.Instance.harvestTooltip.gameObject.activeSelf);
        }

        [Fact]
        public void ATreeNeedsAnAxeWhichHalvesTheTimeWearsOneUseAndBreaksWhenUsedUp()
        {
            Setup.Survival("1234");
            Villager ada = VillagerSelector.Instance.SelectedVillager;
            Vector2I tree = Play.FindOnMap("Oak Tree").positionOnMap;

            HarvestDetailsPanel panel = Play.OpenHarvestDetails(tree);
            // Without an axe the panel shows the required-tool message; trying anyway gives no
            // logs and leaves her time at 10.
            Assert.Equal(LocalizationManager.Instance.GetTranslation("RequiredToolMessage"), panel.messageText.text);
            panel.HarvestIfPossible();
            Engine.PlayFrames(200);
            Assert.Equal(0, Play.Stock("Oak Log"));
            Assert.Equal(10, ada.actionTime);

            ToolInstance axe = Play.GiveTool("Stone Axe");
            Play.HarvestFromPanel(tree);
            Assert.Equal(3, Play.Stock("Oak Log"));
            Assert.Equal(1, Play.Stock("Oak Seeds"));
            // Four hours, halved by the stone axe.
            Assert.Equal(8, ada.actionTime);
            Assert.Equal(19, axe.remainingUses);

            // Left with one use, the axe breaks on the next tree: it is destroyed, unequipped and
            // gone from the panel's tool frame.
            axe.remainingUses = 1;
            Play.HarvestFromPanel(Play.FindOnMap("Pine Tree").positionOnMap);
            Assert.Equal(3, Play.Stock("Pine Log"));
            // Unity's overloaded == makes a destroyed object equal null, which is how the broken
            // axe is detected.
            Assert.True(axe == null);
            Assert.Null(ada.EquippedTool);
            Assert.Null(VillagerSelector.Instance.selectedVillagerPanel.toolItemFrame.ItemInstance);
        }

        [Fact]
        public void AVillagerWithoutEnoughTimeIsRefused()
        {
            Setup.Survival("1234");
            Villager cleo = Play.SelectVillager("Cleo");
            Vector2I wheat = Play.FindOnMap("Wild Wheat").positionOnMap;
            // Cleo harvests reeds, or berry bushes once the reeds are gone, until she has fewer
            // than 2 hours left.
            while (cleo.actionTime >= 2)
            {
                Play.HarvestFromPanel((Play.FindOnMap("Reeds") ?? Play.FindOnMap("Berry Bush")).positionOnMap);
            }
            // Her remaining time is kept so the refused harvest can be shown to cost nothing.
            int time = cleo.actionTime;

            HarvestDetailsPanel panel = Play.OpenHarvestDetails(wheat);
            Assert.Equal(LocalizationManager.Instance.GetTranslation("NotEnoughTimeMessage"), panel.messageText.text);
            panel.HarvestIfPossible();
            Engine.PlayFrames(200);

            Assert.Equal(0, Play.Stock("Wheat"));
            Assert.Equal(time, cleo.actionTime);
        }

        /// <summary>
        /// With the stone pickaxe, granite takes Ada 2 hours and Dario 1, and both yield 2 stones.
        /// </summary>
        [Theory]
        [InlineData("Ada", 2)]
        [InlineData("Dario", 1)]
        public void AGoodPickaxeHandHalvesTheMiningTimeRoundingUp(string villager, int hours)
        {
            Setup.Title();
            // A game started from the title lets the villagers be chosen, here including Dario.
            Play.NewSurvivalGame("1234", "Ada", "Bram", "Dario");
            Villager miner = Play.SelectVillager(villager);
            Play.GiveTool("Stone Pickaxe");
            int time = miner.actionTime;

            Play.HarvestFromPanel(Play.FindOnMap("Granite Rock").positionOnMap);

            Assert.Equal(2, Play.Stock("Granite Stone"));
            Assert.Equal(hours, time - miner.actionTime);
        }

        /// <summary>
        /// In Cleo's row the surprise comes doubled: 2 berries and 1 knife become 4 and 2, while
        /// the planks still give 1 pine log.
        /// </summary>
        [Theory]
        [InlineData("Ada", 1)]
        [InlineData("Cleo", 2)]
        public void ACrateIsRecycledIntoItsPlanksAndItsSurpriseWhichALuckyVillagerDoubles(string villager, int factor)
        {
            Setup.Survival("1234");
            Play.SelectVillager(villager);
            Vector2I crate = Play.FindOnMap("Crate").positionOnMap;

            HarvestDetailsPanel panel = Play.OpenHarvestDetails(crate);
            // Its planks and a surprise frame.
            Assert.Equal(2, panel.productItemFrames.Count(f => f.gameObject.activeSelf));
            panel.HarvestIfPossible();
            Engine.PlayFrames(200);

            Assert.Equal(1, Play.Stock("Pine Log"));
            Assert.Equal(2 * factor, Play.Stock("Berries"));
            Assert.Equal(factor, Play.Stock("Stone Knife"));
        }

        [Fact]
        public void AShoalIsFishedWithARodAndALizardHunted()
        {
            Setup.Survival("1234");
            HarvestDetailsPanel panel = Play.OpenHarvestDetails(Play.FindOnMap("Fish Shoal").positionOnMap);
            Assert.Equal(LocalizationManager.Instance.GetTranslation("RequiredToolMessage"), panel.messageText.text);

            ToolInstance rod = Play.GiveTool("Stone Fishing Rod");
            MapEntity shoal = Play.FindOnMap("Fish Shoal");
            Play.HarvestFromPanel(shoal.positionOnMap);
            Assert.Equal(2, Play.Stock("Fish"));
            // The fished shoal is destroyed, and the rod loses one use.
            Assert.True(shoal == null);
            Assert.Equal(19, rod.remainingUses);

            // No animal has been harvested yet; the flag turns true with the lizard.
            Assert.False(Village.Village.Instance.animalsHarvested);
            // Frames are played until a lizard appears, for at most 3000.
            Assert.True(Engine.PlayUntil(() => Play.FindOnMap("Lizard") != null, 3000));
            panel = Play.OpenHarvestDetails(Play.FindOnMap("Lizard").positionOnMap);
            // The panel names the entity by its localization key.
            Assert.Equal("MapEntity_Lizard", panel.nameText.Key);
            panel.HarvestIfPossible();
            Engine.PlayFrames(200);
            Assert.Equal(1, Play.Stock("Meat"));
            Assert.True(Village.Village.Instance.animalsHarvested);
        }

        [Fact]
        public void AMineGivesTheOreOfItsVeinUntilTheVeinIsSpent()
        {
            Setup.Survival("1234");
            Play.StandingBuilding("Workshop");
            Building.Building mine = Play.StandingBuilding("Mine");
            // The ore vein at the mine's position decides which item the mine produces.
            OreVein vein = Village.Village.Instance.levelMap.GetEntityComponentAtPos<OreVein>(mine.positionOnMap);
            string ore = vein.oreItem.item.name;
            int amount = vein.remainingAmount;
            // The most rested villager works the building.
            Rested();

            Play.Produce(mine);
            Assert.Equal(1, Play.Stock(ore));
            Assert.Equal(amount - 1, vein.remainingAmount);

            // With one unit left, the next production spends the vein, which is then destroyed and
            // no longer found at the mine's position.
            vein.remainingAmount = 1;
            Play.Produce(mine);
            Assert.Equal(2, Play.Stock(ore));
            // The spent vein is bare rock now, and the mine's panel says it is idle.
            Assert.True(vein == null);
            Assert.Null(Village.Village.Instance.levelMap.GetEntityComponentAtPos<OreVein>(mine.positionOnMap));
            Assert.True(Scenes.Find<BuildingDetails>().farmingBuildingDetails.inactiveBuildingPanel.activeSelf);
            // A third production adds nothing, and the stock stays at 2.
            Play.Produce(mine);
            Assert.Equal(2, Play.Stock(ore));
        }

        [Fact]
        public void AQuarryDigsItsCellsInTurnTakingEachTopLayersProducts()
        {
            Setup.Survival("1234");
            Building.Building quarry = Play.StandingBuilding("Quarry");
            LevelMap map = Village.Village.Instance.levelMap;
            // The first four dig cells, offset from the quarry's position into map coordinates.
            Vector2I[] cells = quarry.GetComponent<Building.Quarry>().cellsToDigCoords.Take(4).Select(c => quarry.positionOnMap + c).ToArray();
            // For each cell the dig takes the top soil layer, or the terrain when no soil is left.
            MapEntity[] tops = cells.Select(c => MapUtility.GetTopSoilLayer(map, c)?.GetComponent<MapEntity>() ?? map.GetEntityComponentAtPos<Map.Terrain>(c).GetComponent<MapEntity>()).ToArray();
            // The expected stock of each item is its current stock plus the product quantities of
            // all four tops, grouped by item name so that shared items add up.
            var expected = tops.SelectMany(t => t.GetComponent<Recipe.Harvestable>().products).GroupBy(p => p.itemEntity.item.name)
                .Select(g => (item: g.Key, quantity: Play.Stock(g.Key) + g.Sum(p => p.quantity))).ToArray();
            Rested();

            foreach (Vector2I cell in cells)
            {
                Play.Produce(quarry);
            }

            Assert.All(expected, e => Assert.Equal(e.quantity, Play.Stock(e.item)));
            // Soil layers that were dug are destroyed; terrain tops are not checked.
            Assert.All(tops.Where(t => t.GetComponent<SoilLayer>() != null), t => Assert.True(t == null));
        }

        [Fact]
        public void AFishingBuildingCatchesTheFishItTakesFromTheSpotsAroundWhichRefillAtNight()
        {
            // An island with a fishing spot in reach of a site for the fishing building.
            Setup.Survival("42");
            LevelMap map = Village.Village.Instance.levelMap;
            // StandingBuilding takes a filter on sites: only a site with fish in reach is used.
            Building.Building dock = Play.StandingBuilding("Fishing Building", p => Spots(map, p).Any(z => z.CurrentFishQuantity > 0));
            FishZone[] spots = Spots(map, dock.positionOnMap);
            int fish = spots.Sum(z => z.CurrentFishQuantity);
            Rested();

            Play.Produce(dock);

            Assert.InRange(Play.Stock("Fish"), 1, 2);
            // The fish caught are exactly the fish taken from the spots.
            Assert.Equal(fish - Play.Stock("Fish"), spots.Sum(z => z.CurrentFishQuantity));
            Play.EndTurn();
            // After the night the spots hold their full count again.
            Assert.Equal(fish, spots.Sum(z => z.CurrentFishQuantity));
        }

        /// <summary>The fishing spots within the fishing building's reach when it stands at the position.</summary>
        private static FishZone[] Spots(LevelMap map, Vector2I position)
        {
            // Reach is measured from one cell along each axis from the position, up to a squared
            // distance of 9, which means 3 cells.
            Vector2I centre = position + new Vector2I(1, 1);
            return map.ListMapEntitiesWithComponent<FishZone>().Where(z => z.CenterPos.DistanceSquare(centre) <= 9).ToArray();
        }

        /// <summary>The villager with the most time left, selected.</summary>
        private static Villager Rested()
        {
            // OrderByDescending is stable, so a tie goes to the first villager in village order;
            // "(Clone)" is stripped to give the name SelectVillager expects.
            return Play.SelectVillager(Village.Village.Instance.Villagers.OrderByDescending(v => v.actionTime).First().name.Replace("(Clone)", ""));
        }
    }
}

/*
 * Drives the plant tab and the turn cycle of a survival game, then reads the map to check sowing,
 * soil, growth from stage to stage, and seasonal spreading and baring. Each test starts from
 * Setup.Survival. Give drops stock near the map centre and plays frames. FreeCell picks a fitting
 * cell. Play helpers sow or end turns. Stock, Plants and PlantOn then read the village stock and
 * the live plant entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Recipe;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 7: sowing and soil from the plant tab, and plants growing over turns and seasons.</summary>
    public class PlantTests
    {
        /// <summary>
        /// Read again on every use, so it always points at the level loaded by the latest Setup
        /// call rather than one kept from an earlier test.
        /// </summary>
        private static LevelMap Map => Village.Village.Instance.levelMap;

        [Fact]
        public void SeedSownFromThePlantTabGrowsOverEndedTurnsIntoAHarvestablePlant()
        {
            Setup.Survival("1234");
            Give("Wheat Seeds", 1);
            // Berries are given only in the tests that end turns: 40 here for six turns, and 80
            // below for twelve.
            Give("Berries", 40);
            Vector2I cell = FreeCell(true);
            Play.OpenPlantTab();
            Play.SelectPlantRecipe("Wheat Seeds");
            // Read before sowing so the one unit that sowing costs the selected villager can be
            // checked.
            int time = VillagerSelector.Instance.SelectedVillager.actionTime;
            Play.PlantAt(cell);

            Assert.Equal(0, Stock("Wheat Seeds"));
            Assert.Equal(time - 1, VillagerSelector.Instance.SelectedVillager.actionTime);
            // Holds the stage right after sowing, so after the loop it has seven names and index n
            // is the stage after n ended turns.
            List<string> stages = new List<string> { PlantOn(cell).name };
            for (int turn = 1; turn <= 6; turn++)
            {
                Play.EndTurn();
                stages.Add(PlantOn(cell).name);
            }
            string young = "Young Wheat";
            // The seed stays sown through turns 0 and 1, is young wheat from turn 2 to turn 5, and
            // is wild wheat at turn 6. A turn that leaves no plant on the cell makes PlantOn
            // return null and the loop throw.
            Assert.Equal(new[] { "Sown Wheat Seeds", "Sown Wheat Seeds", young, young, young, young, "Wild Wheat" }, stages);
            Assert.Contains(PlantOn(cell).GetComponent<Harvestable>().products, p => p.itemEntity.item == Content.Items["Wheat"]);
        }

        /// <summary>
        /// Only the fertile case with a seed sows. The barren and seedless cases each check their
        /// own warning, and the oak cell checks no text.
        /// </summary>
        [Theory]
        [InlineData("fertile", 1, true, null)]
        [InlineData("barren", 1, false, "NotEnoughFertilityWarning")]
        [InlineData("occupied", 1, false, null)]
        [InlineData("fertile", 0, false, "NotEnoughMaterialMessage")]
        public void SeedsAreSownOnlyOnFreeFertileGroundWithTheSeedsInStock(string ground, int seeds, bool sown, string message)
        {
            Setup.Survival("1234");
            Give("Wheat Seeds", seeds);
            // The occupied case uses the cell of the first entity whose name starts with "Oak
            // Tree". The other cases ask FreeCell for fertile or barren ground.
            Vector2I cell = ground == "occupied" ? Map.GetEntities().First(e => e.name.StartsWith("Oak Tree")).positionOnMap : FreeCell(ground == "fertile");
            int time = VillagerSelector.Instance.SelectedVillager.actionTime;
            PlantTabContent tab = Play.OpenPlantTab();
            Play.SelectPlantRecipe("Wheat Seeds");
            Play.PlantAt(cell);

            // On the oak cell, PlantOn returns the oak itself, whose name differs, so the
            // comparison is false just as it is for an empty cell, where ?. yields null.
            Assert.Equal(sown, PlantOn(cell)?.name == "Sown Wheat Seeds");
            Assert.Equal(sown ? 0 : seeds, Stock("Wheat Seeds"));
            Assert.Equal(sown ? time - 1 : time, VillagerSelector.Instance.SelectedVillager.actionTime);
            if (message != null)
            {
                // The placeholder is removed and only the first half of what remains is compared.
                // For example, 20 characters left gives a check on the first 10, so the item name
                // filled in later in the message never has to match.
                string text = LocalizationManager.Instance.GetTranslation(message).Replace("%itemName%", "");
                Assert.StartsWith(text.Substring(0, text.Length / 2), tab.messageText.text);
            }
        }

        [Fact]
        public void FertileSoilFromThePlantTabMakesBarrenGroundSowable()
        {
            Setup.Survival("1234");
            Give("Soil", 2);
            Give("Wheat Seeds", 1);
            Vector2I cell = FreeCell(false);
            // Kept so that, once the soil is down, the old layer's layerIndex can be checked; it
            // is expected to read 1 then.
            SoilLayer barren = MapUtility.GetTopSoilLayer(Map, cell);
            int altitude = Map.GetCell(cell).Altitude;
            Play.OpenPlantTab();
            Play.SelectPlantRecipe("Wheat Seeds");
            Play.PlantAt(cell);
            // On barren ground the first sowing fails, which is what makes the later success prove
            // the soil's effect.
            Assert.Null(PlantOn(cell));

            Play.SelectPlantRecipe("Soil");
            Play.PlantAt(cell);
            // Placing soil once uses both units given. It raises the cell by one surface layer
            // height.
            Assert.Equal(0, Stock("Soil"));
            Assert.StartsWith("Fertile Soil", MapUtility.GetTopSoilLayer(Map, cell).name);
            Assert.Equal(1, barren.layerIndex);
            Assert.Equal(altitude + GameConstants.Instance.surfaceLayerHeight, Map.GetCell(cell).Altitude);

            Play.SelectPlantRecipe("Wheat Seeds");
            Play.PlantAt(cell);
            Assert.Equal("Sown Wheat Seeds", PlantOn(cell)?.name);
            Assert.Equal(0, Stock("Wheat Seeds"));
        }

        [Fact]
        public void TreesSpreadSaplingsInSpringAndWildWheatSeedsItselfOnTheFirstDayOfSummer()
        {
            Setup.Survival("1234");
            Give("Berries", 40);
            // Index 0 is the map before any turn and index t the map after t ended turns. The next
            // line's comment gives the season for each day.
            var saplingsByTurn = new List<MapEntity[]> { Plants("Sapling") };
            var wheatByTurn = new List<MapEntity[]> { Plants("Wild Wheat") };
            for (int turn = 1; turn <= 5; turn++)
            {
                Play.EndTurn();
                saplingsByTurn.Add(Plants("Sapling"));
                wheatByTurn.Add(Plants("Wild Wheat"));
            }

            // Spring is days 0 to 3; summer starts on day 4.
            int[] newSaplings = Enumerable.Range(1, 5).Select(t => saplingsByTurn[t].Except(saplingsByTurn[t - 1]).Count()).ToArray();
            // newSaplings[k] counts saplings present after turn k+1 but not after turn k. Turns 1
            // to 3 must each add some, and turns 4 and 5 must add none.
            Assert.All(newSaplings.Take(3), n => Assert.True(n > 0));
            Assert.Equal(new[] { 0, 0 }, newSaplings.Skip(3));
            // Each sapling needs a tree of its kind, such as "Oak Sapling" to "Oak Tree", within a
            // squared distance of 4.
            foreach (MapEntity sapling in saplingsByTurn[3])
            {
                string tree = sapling.name.Replace("Sapling", "Tree");
                Assert.Contains(Plants(tree), t => Distance2(t, sapling) <= 4);
            }

            int[] newWheat = Enumerable.Range(1, 5).Select(t => wheatByTurn[t].Except(wheatByTurn[t - 1]).Count()).ToArray();
            // Index 3 is turn 4, the first day of summer, and is the only turn that may add wild
            // wheat.
            Assert.Equal(0, newWheat[0] + newWheat[1] + newWheat[2] + newWheat[4]);
            Assert.True(newWheat[3] > 0);
            foreach (MapEntity wheat in wheatByTurn[4].Except(wheatByTurn[3]))
            {
                // The new wheat lies at a squared distance of 1 to 4 from a wheat of the day
                // before, so it is never on a parent's own cell, and it lies on fertile soil.
                Assert.Contains(wheatByTurn[3], parent => Distance2(parent, wheat) >= 1 && Distance2(parent, wheat) <= 4);
                Assert.Contains(Map.EntitiesByPos[wheat.positionOnMap.x][wheat.positionOnMap.y], e => e.name.StartsWith("Fertile Soil"));
            }
        }

        [Fact]
        public void BerryBushesGoBareOnTheFirstDayOfWinter()
        {
            Setup.Survival("1234");
            Give("Berries", 80);
            // Eleven turns reach the last day before winter, when every bush still has its
            // berries.
            for (int turn = 1; turn <= 11; turn++)
            {
                Play.EndTurn();
            }
            Vector2I[] bushes = Plants("Berry Bush").Select(b => b.positionOnMap).ToArray();
            Assert.NotEmpty(bushes);
            Assert.Empty(Plants("Bare Berry Bush"));

            Play.EndTurn();
            Assert.Equal(Climate.Season.WINTER, Map.calendar.Season);
            // "Bare Berry Bush" does not start with "Berry Bush", so this query and the next one
            // never overlap.
            Assert.Empty(Plants("Berry Bush"));
            // Both sides are sorted by x and then y, so only the set of cells is compared and not
            // the order of the entity list.
            Assert.Equal(bushes.OrderBy(p => p.x).ThenBy(p => p.y), Plants("Bare Berry Bush").Select(b => b.positionOnMap).OrderBy(p => p.x).ThenBy(p => p.y));
        }

        /// <summary>Items brought to the village, as a harvest would.</summary>
        private static void Give(string item, int quantity)
        {
            // A quantity of zero or less adds nothing; the seedless theory case relies on this.
            if (quantity > 0)
            {
                ItemOnMap product = RecipeUtility.InstantiateProduct(new CraftProduct { item = Content.Items[item], quantity = quantity });
                Village.Village.Instance.AddItemNearPosition(product, new Vector2I(Map.size / 2, Map.size / 2));
                // Frames are played before the test goes on, so the dropped item is in place when
                // Stock is read.
                Engine.PlayFrames(100);
            }
        }

        private static int Stock(string item)
        {
            // Sums the quantities of every instance of the item, since a quantity may be split
            // over several stacks.
            return Village.Village.Instance.GetItemInstances().Where(i => i.item == Content.Items[item]).Sum(i => i.quantity);
        }

        /// <summary>The live plants whose name starts so.</summary>
        private static MapEntity[] Plants(string name)
        {
            // Entities marked for destroy are left out. Saplings match on "Sapling" anywhere in
            // the name, so "Oak Sapling" counts, while other names match on their start. && binds
            // tighter than ||.
            return Map.GetEntities().Where(e => e.GetComponent<Plant>() != null && !e.MarkedForDestroy
                && (e.name.StartsWith(name) || name == "Sapling" && e.name.Contains(name))).ToArray();
        }

        private static MapEntity PlantOn(Vector2I cell)
        {
            // Returns the first live plant on the cell, or null when there is none.
            return Map.EntitiesByPos[cell.x][cell.y].FirstOrDefault(e => e.GetComponent<Plant>() != null && !e.MarkedForDestroy);
        }

        private static int Distance2(MapEntity a, MapEntity b)
        {
            // The squared distance with no square root. (2,0) gives 4 and passes a limit of 4,
            // while (2,1) gives 5 and fails it.
            Vector2I d = a.positionOnMap - b.positionOnMap;
            return d.x * d.x + d.y * d.y;
        }

        /// <summary>A dry cell off the border with a soil layer and nothing on its center, fertile or barren.</summary>
        private static Vector2I FreeCell(bool fertile)
        {
            // Border rows and columns are skipped. Cells are scanned with i outer and j inner, and
            // the first match is returned.
            for (int i = 1; i < Map.size - 1; i++)
            {
                for (int j = 1; j < Map.size - 1; j++)
                {
                    Vector2I pos = new Vector2I(i, j);
                    if (PlantUtil.IsFertilizable(pos, Map) == fertile && MapUtility.GetWaterHeight(pos, Map) == 0
                        && MapUtility.GetTopSoilLayer(Map, pos) != null && MapUtility.GetEntityOccupyingCenter(Map, pos) == null)
                    {
                        return pos;
                    }
                }
            }
            // Reached only when no cell on this map meets all four conditions.
            throw new InvalidOperationException("No free cell.");
        }
    }
}

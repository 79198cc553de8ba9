/*
 * Tests of placing and building sites: every test starts a survival game from a seed string with
 * Setup.Survival, and most bring materials into stock, place sites with Play.PlaceSite at spots
 * from Play.FindSite or the local Positions search, then spend villagers' hours and end turns
 * while asserting on the Building, the village's lists and stock counts. Steps that must raise no
 * error run inside Setup.Errors, whose returned messages are asserted empty. The private helpers
 * size a footprint from the building's physics model, list fitting spots nearest the map's centre
 * first, snapshot three stock counts and strip a villager's name for Play.WorkOnSite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Example;
using Jalmeria.Map;
using Jalmeria.Save;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 5: a building placed from the build tab and built with the villagers' time.</summary>
    public class BuildTests
    {
        /// <summary>
        /// The first test places these in this order, so the Workshop is finished before the Mine
        /// is placed; the Mine is asserted locked at the start and unlocked at the end.
        /// </summary>
        private static readonly string[] Kinds = { "Dwelling", "Warehouse", "Workshop", "Fishing Building", "Mine", "Quarry" };

        [Fact]
        public void EachKindIsPlacedBuiltWithVillagersTimeAndCountedByTheVillage()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            Play.Bring("Oak Log", 20);
            Play.Bring("Reed Fiber", 10);
            Play.Bring("Granite Stone", 10);
            Assert.False(village.unlocksManager.IsUnlocked(Content.Buildings["Mine"]));

            string[] errors = Setup.Errors(() =>
            {
                foreach (string kind in Kinds)
                {
                    Building.Building site = Play.PlaceSite(kind, Play.FindSite(kind).Value);
                    Assert.True(site.IsBeingBuilt(), kind);
                    // turns counts only Play.EndTurn calls, so a site may take any number of work
                    // calls but at most five turns; a site still unfinished after them fails the
                    // Single check after the loop, not here.
                    for (int turns = 0; site.IsBeingBuilt() && turns < 5;)
                    {
                        Village.Villager worker = village.Villagers.FirstOrDefault(v => v.actionTime > 0);
                        if (worker == null)
                        {
                            Play.EndTurn();
                            turns++;
                            continue;
                        }
                        Play.WorkOnSite(site, Name(worker));
                    }
                }
            });

            Assert.Empty(errors);
            // Assert.Single fails on none or on more than one, so each kind must end with exactly
            // one building, and that one finished.
            Assert.All(Kinds, kind => Assert.False(Assert.Single(Play.Buildings(kind)).IsBeingBuilt()));
            // One dwelling, one warehouse, and one Workshop building whose prefab's Workshop
            // component the village reports through HasWorkshop; the check goes through the
            // prefab, not the placed instance.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { village.Dwellings.Count, village.Warehouses.Count, Play.Buildings("Workshop").Count(b => village.HasWorkshop(b.prefab.GetComponent<Workshop>())) });
            // The workshop has unlocked the mine.
            Assert.True(village.unlocksManager.IsUnlocked(Content.Buildings["Mine"]));
        }

        [Fact]
        public void ALockedBuildingShowsTheWorkshopThatUnlocksItAndTheTabStaysWhole()
        {
            Setup.Survival("1234");
            BuildTabContent tab = Play.OpenBuildTab();
            // Counted before selecting, so the end can prove that showing the requirements added
            // or removed no child of the tab.
            int parts = tab.transform.childCount;

            // Nor does a change of language before any unlocked building has been chosen break it.
            string[] errors = Setup.Errors(() =>
            {
                Play.SelectBuilding("Mine");
                Play.PressKey(KeyCode.F10);
            });

            Assert.Empty(errors);
            Assert.True(tab.unlockRequirementsSection.activeSelf);
            // The locked Mine lists exactly one required building icon, and it is the Workshop's.
            Assert.Same(Content.Buildings["Workshop"], tab.unlockRequirementsContainer.GetComponentsInChildren<UI.Build.BuildingIcon>().Single().building);
            Assert.Equal(parts, tab.transform.childCount);
            Assert.True(Play.SelectBuilding("Dwelling"));
            Assert.Same(Content.Buildings["Dwelling"], tab.SelectedBuilding);
            Assert.False(tab.unlockRequirementsSection.activeSelf);
        }

        /// <summary>Cells the build tool refuses, found on the island by what lies there; the tool says why.</summary>
        [Theory]
        [InlineData("Dwelling", "water", "NoWaterRequired")]
        [InlineData("Dwelling", "slope", "FlatTerrainRequired")]
        [InlineData("Dwelling", "occupied", "BlockingObject")]
        [InlineData("Mine", "no ore", "OreVeinRequired")]
        [InlineData("Fishing Building", "dry", "SeaRequired")]
        [InlineData("Quarry", "wet dig", "NoWaterRequired")]
        public void TheBuildToolRefusesACellThatBreaksAConstraint(string kind, string ground, string feedback)
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 20);
            Play.Bring("Reed Fiber", 10);
            Play.Bring("Granite Stone", 10);
            // A finished Workshop unlocks the Mine, as the first test shows, so in the Mine row
            // the site can be chosen at all and is refused only for its ore.
            Play.FinishedBuilding("Workshop");
            LevelMap map = Village.Village.Instance.levelMap;
            PhysicsModelSize(kind, out int width, out int height);
            // The footprint of a site with corner p, width by height upward, e.g. a 2 by 2
            // building at (5, 7) gives (5, 7), (5, 8), (6, 7), (6, 8).
            Func<Vector2I, IEnumerable<Vector2I>> cells = p => Enumerable.Range(0, width).SelectMany(i => Enumerable.Range(0, height).Select(j => new Vector2I(p.x + i, p.y + j)));
            // A cell is wet when its water height is above zero; a site is dry when none of its
            // footprint cells is.
            Func<Vector2I, bool> wet = c => MapUtility.GetWaterHeight(c, map) > 0;
            Func<Vector2I, bool> dry = p => !cells(p).Any(wet);
            // Candidates come nearest the centre first. water: exactly one wet footprint cell;
            // slope: a dry site, so water is not the reason, whose altitudes differ by more than
            // maxAltitudeDiffToBuild; occupied: the spot of a dwelling placed just now; no ore: a
            // spot where a Warehouse fits and no cell under the Mine's footprint holds an OreVein;
            // dry: a Warehouse spot; the last arm, wet dig: offset (1, 1) wet and (2, 2) dry,
            // putting water on the ring round local (2, 2) that a quarry's dig path follows.
            Vector2I position = ground switch
            {
                "water" => Positions(kind).First(p => cells(p).Count(wet) == 1),
                "slope" => Positions(kind).First(p => dry(p) && cells(p).Max(c => map.GetCell(c).Altitude) - cells(p).Min(c => map.GetCell(c).Altitude) > GameConstants.Instance.maxAltitudeDiffToBuild),
                "occupied" => Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value).positionOnMap,
                "no ore" => Play.FindSite("Warehouse", p => !cells(p).Any(c => map.GetEntityComponentAtPos<OreVein>(c) != null)).Value,
                "dry" => Play.FindSite("Warehouse").Value,
                _ => Positions(kind).First(p => wet(new Vector2I(p.x + 1, p.y + 1)) && !wet(new Vector2I(p.x + 2, p.y + 2))),
            };
            // Taken after the switch, so the dwelling placed for the occupied case is already paid
            // for and only the refused placement is compared.
            int[] stock = Stock();

            Assert.Null(Play.PlaceSite(kind, position));
            Assert.Contains(feedback, Play.BuildFeedback());
            Assert.Equal(stock, Stock());
        }

        /// <summary>Sea deeper than the fishing building's thirty is taken, and made that deep under it.</summary>
        [Fact]
        public void AFishingBuildingIsPlacedOnDeepSeaWhichItMakesShallower()
        {
            // An island with a dry cell beside sea deeper than thirty.
            Setup.Survival("1");
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            LevelMap map = Village.Village.Instance.levelMap;
            Func<Vector2I, Vector2I> sea = p => new Vector2I(p.x + 1, p.y);
            Vector2I position = Positions("Fishing Building").First(p => MapUtility.GetWaterHeight(p, map) == 0 && MapUtility.GetWaterHeight(sea(p), map) > 30);

            Assert.NotNull(Play.PlaceSite("Fishing Building", position));
            Assert.Equal((30, 0), (MapUtility.GetWaterHeight(sea(position), map), MapUtility.GetWaterAltitude(sea(position), map)));
        }

        /// <summary>However the rotate key turns the quarry, its dig path goes from its first cell round its centre.</summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void AQuarryTurnedWithTheRotateKeyDigsRoundItsCentreFromItsFirstCell(int turns)
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 4);
            Play.Bring("Granite Stone", 4);
            MapCell cell = Village.Village.Instance.levelMap.GetCell(Play.HoverCellFor("Quarry", Play.FindSite("Quarry").Value));
            Assert.True(Play.SelectBuilding("Quarry"));
            Scenes.Find<BuildTabContent>().OnBuildButtonClicked();
            Engine.PlayFrame();
            cell.OnPointerEnter(new PointerEventData(null));
            Engine.PlayFrame();
            for (int i = 0; i < turns; i++)
            {
                Play.PressKey(KeyCode.R);
            }

            Assert.Empty(Setup.Errors(() =>
            {
                cell.OnPointerDown(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
                cell.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
                Engine.PlayFrames(60);
            }));
            Building.Building quarry = Assert.Single(Play.Buildings("Quarry"));
            Vector2I[] path = quarry.GetComponent<Building.Quarry>().cellsToDigCoords;
            Assert.Equal(turns, quarry.orientation);
            Assert.True(quarry.constraints[path[0].x][path[0].y].GetComponent<Building.Constraint.DiggableConstraint>().firstCellToDig);
            // Eight cells, all distinct and all at Chebyshev distance 1 from local (2, 2): the
            // ring round it, such as (1, 1), (1, 2), (1, 3), (2, 3), (3, 3), (3, 2), (3, 1), (2,
            // 1).
            Assert.Equal((8, 8), (path.Length, path.Distinct().Count(c => Math.Max(Math.Abs(c.x - 2), Math.Abs(c.y - 2)) == 1)));
            // Skip(1).Zip(path) pairs each cell with the one before it; a Manhattan step of 1
            // means each move is to a side neighbour, never diagonal or a jump. The step from the
            // last cell back to the first is not checked.
            Assert.All(path.Skip(1).Zip(path), s => Assert.Equal(1, Math.Abs(s.First.x - s.Second.x) + Math.Abs(s.First.y - s.Second.y)));
        }

        [Fact]
        public void TheSiteTakesEachPartsQuantityOfTheMaterialChosenAndIsRefusedWhenOneIsShort()
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 10);
            Play.Bring("Pine Log", 10);
            Play.Bring("Reed Fiber", 7);
            Assert.True(Play.SelectBuilding("Dwelling"));
            // Part 0 takes Pine Log instead of Oak, which is why Oak stays at 10.
            Assert.True(Play.ChooseMaterial(0, "Pine Log"));
            Building.Building dwelling = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);

            // Four walls of one log each, four roofs of one fibre each.
            Assert.Equal(new[] { 10, 6, 3 }, new[] { Play.Stock("Oak Log"), Play.Stock("Pine Log"), Play.Stock("Reed Fiber") });
            Assert.Equal(new[] { "Pine", "Reed" }, dwelling.buildingChosenEssences.Select(e => e.name));
            // Structure: 1 and the pine's solidity 1 for the frame, the reed's 1 for the roof.
            Assert.Equal((3, 3), (dwelling.maxStructure, dwelling.CurrentStructure));

            // Refused because Reed Fiber is at 3 while the four roofs need 4; the message names it
            // and the stock stays at 3.
            Assert.Null(Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value));
            Assert.Contains("Reed Fiber", Scenes.Find<BuildTabContent>().startSiteMessage.text);
            Assert.Equal(3, Play.Stock("Reed Fiber"));
        }

        [Fact]
        public void TheSiteGrowsWithTheHoursSpentTwiceForABuilderAndKeepsThemOverTheTurn()
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            Building.Building site = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);
            Assert.Equal((0, 6), (site.spentBuildTime, site.requiredBuildTime));
            // Only the four bases show on a new site.
            Assert.Equal(4, site.GetElementInstances().Count);

            // Each call spends one hour, the value returned; Bram's adds 1 to spentBuildTime,
            // Ada's below adds 2, from 1 to 3, as the test's name says a builder's hours count
            // twice.
            Assert.Equal(1, Play.WorkOnSite(site, "Bram", true));
            Assert.Equal(1, site.spentBuildTime);
            // Four bases plus the other eight elements in proportion to hours spent, rounded down
            // by integer division: 4 + 8 * 1 / 6 = 4 + 8 / 6 = 5; at 6 of 6 hours it is the 12
            // checked later.
            Assert.Equal(4 + 8 * 1 / 6, site.GetElementInstances().Count);
            Assert.Equal(1, Play.WorkOnSite(site, "Ada", true));
            Assert.Equal(3, site.spentBuildTime);

            Play.EndTurn();
            Assert.True(site.IsBeingBuilt());
            Assert.Equal(3, site.spentBuildTime);
            Assert.Empty(Village.Village.Instance.Dwellings.Where(d => !d.GetComponent<Building.Building>().IsBeingBuilt()));
            // Cleo spends what is left, three hours, and the building is finished with all its elements.
            Assert.Equal(3, Play.WorkOnSite(site, "Cleo"));
            Assert.False(site.IsBeingBuilt());
            Assert.Equal(12, site.GetElementInstances().Count);
            Assert.Contains(site.GetComponent<Dwelling>(), Village.Village.Instance.Dwellings);
        }

        [Fact]
        public void InGodModeTheSiteIsFinishedAtOnceAndTakesNoMaterials()
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            // Typing "immune" one key at a time turns god mode on; Enum.Parse maps each
            // upper-cased letter to its KeyCode, I, M, M, U, N, E.
            foreach (char c in "immune")
            {
                Play.PressKey(Enum.Parse<KeyCode>(c.ToString().ToUpperInvariant()));
            }
            Assert.True(GlobalControl.Instance.godMode);

            Building.Building dwelling = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);

            Assert.Equal(dwelling.requiredBuildTime, dwelling.spentBuildTime);
            Assert.Contains(dwelling.GetComponent<Dwelling>(), Village.Village.Instance.Dwellings);
            Assert.Equal(new[] { 4, 4 }, new[] { Play.Stock("Oak Log"), Play.Stock("Reed Fiber") });
        }

        /// <summary>Every position on the island where the building's footprint fits, nearest the centre first.</summary>
        private static IEnumerable<Vector2I> Positions(string kind)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            PhysicsModelSize(kind, out int width, out int height);
            Vector2I centre = new Vector2I(map.size / 2, map.size / 2);
            // Every corner whose footprint stays inside the size by size map: x takes map.size -
            // width + 1 values, e.g. size 64 and width 3 give 0 to 61; sorting by squared distance
            // from the centre makes First pick the nearest fitting corner.
            return Enumerable.Range(0, map.size - width + 1).SelectMany(x => Enumerable.Range(0, map.size - height + 1).Select(y => new Vector2I(x, y)))
                .OrderBy(p => p.DistanceSquare(centre));
        }

        private static void PhysicsModelSize(string kind, out int width, out int height)
        {
            width = Content.Buildings[kind].physicsModel.Width;
            height = Content.Buildings[kind].physicsModel.Height;
        }

        private static int[] Stock()
        {
            return new[] { "Oak Log", "Reed Fiber", "Granite Stone" }.Select(Play.Stock).ToArray();
        }

        private static string Name(Village.Villager villager)
        {
            // Drops the "(Clone)" that Unity's Instantiate adds to copies, leaving the bare name
            // Play.WorkOnSite takes, as "Bram".
            return villager.name.Replace("(Clone)", "");
        }

    }
}

using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Map;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 8, its recycle and repair: a building's details recycle it or repair it with a villager's time.</summary>
    public class RecycleRepairTests
    {
        [Fact]
        public void ABuildingIsRecycledIntoMostOfItsMaterials()
        {
            Building.Building dwelling = FinishedDwelling();
            Village.Villager bram = Play.SelectVillager("Bram");

            Assert.Empty(Setup.Errors(() => Play.RecycleOrRepair(dwelling, "Bram", false)));

            Assert.Empty(Play.Buildings("Dwelling"));
            Assert.Empty(Village.Village.Instance.Dwellings);
            // Four logs and four fibres, of which a standing building gives back 50% + 30%.
            Assert.Equal(new[] { 3, 3 }, new[] { Play.Stock("Oak Log"), Play.Stock("Reed Fiber") });
            // Half the six hours it took to build.
            Assert.Equal(10 - 3, bram.actionTime);
        }

        [Fact]
        public void ATornadoDamagedBuildingIsRepairedToItsFullStructure()
        {
            Building.Building dwelling = FinishedDwelling();
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            foreach (char c in "funnel")
            {
                Play.PressKey(Enum.Parse<KeyCode>(c.ToString().ToUpperInvariant()));
            }
            Engine.PlayFrames(1000);
            Assert.Equal((2, 4), (dwelling.CurrentStructure, dwelling.maxStructure));
            Assert.True(Play.ShowBuildingDetails(dwelling).firstPanel.repairButton.gameObject.activeSelf);

            Village.Villager bram = Play.SelectVillager("Bram");

            Assert.Empty(Setup.Errors(() => Play.RecycleOrRepair(dwelling, "Bram", true)));

            Assert.Equal((4, 10 - 4), (dwelling.CurrentStructure, bram.actionTime));
            Assert.Empty(dwelling.GetElementInstances().Where(e => e.damaged));
            Assert.False(Scenes.Find<UI.BuildingDetails>().firstPanel.repairButton.gameObject.activeSelf);
        }

        /// <summary>
        /// A structure of 4 spreads its losses over the eight walls and roofs, roofs first: the
        /// repair takes their hours (a log of them past a few) and materials.
        /// </summary>
        [Theory]
        [InlineData(3, 2, 0, 3)]
        [InlineData(2, 4, 2, 4)]
        [InlineData(1, 6, 4, 4)]
        public void TheRepairCostsTheTimeAndMaterialsOfTheDamagedElements(int structure, int hours, int logs, int fibres)
        {
            Building.Building dwelling = FinishedDwelling();
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            // As a storm's wind leaves it.
            dwelling.CurrentStructure = structure;
            Village.Villager bram = Play.SelectVillager("Bram");

            Play.RecycleOrRepair(dwelling, "Bram", true);

            Assert.Equal(new[] { 10 - hours, 4 - logs, 4 - fibres }, new[] { bram.actionTime, Play.Stock("Oak Log"), Play.Stock("Reed Fiber") });
        }

        /// <summary>
        /// What is built gives back 50% and 30% more by its structure; what is not built yet gives
        /// back all: of four logs and four fibres, rounded.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 4)]
        [InlineData(true, 4, 3)]
        [InlineData(true, 1, 2)]
        [InlineData(true, 0, 2)]
        public void ARecycledBuildingGivesBackByItsProgressAndStructure(bool built, int structure, int back)
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            Building.Building dwelling = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);
            if (built)
            {
                Play.WorkOnSite(dwelling, "Ada");
                // As a storm's wind leaves it.
                dwelling.CurrentStructure = structure;
            }

            Play.RecycleOrRepair(dwelling, "Bram", false);

            Assert.Equal(new[] { back, back }, new[] { Play.Stock("Oak Log"), Play.Stock("Reed Fiber") });
        }

        [Fact]
        public void TheRepairWantsItsMaterialsAndTheRecycleTheVillagersTime()
        {
            Building.Building dwelling = FinishedDwelling();
            Play.Bring("Reed Fiber", 1);
            dwelling.CurrentStructure = 2;
            Village.Villager bram = Play.SelectVillager("Bram");

            Play.RecycleOrRepair(dwelling, "Bram", true);
            Assert.Equal((2, 10, 1), (dwelling.CurrentStructure, bram.actionTime, Play.Stock("Reed Fiber")));
            Assert.Contains("Oak Log", Scenes.Find<UI.BuildingDetails>().firstPanel.repairTooltip.messageText.text);

            // Bram builds a second dwelling (six hours) and recycles it (three): one hour is left.
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 3);
            Building.Building second = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);
            Play.WorkOnSite(second, "Bram");
            Play.RecycleOrRepair(second, "Bram", false);
            Assert.Equal(1, bram.actionTime);
            Play.RecycleOrRepair(dwelling, "Bram", false);
            Assert.Equal(1, bram.actionTime);
            Assert.Contains(dwelling, Play.Buildings("Dwelling"));
        }

        [Fact]
        public void TheEmptyRaftIsRecycledFromItsDetailsPanel()
        {
            Setup.Survival("1234");
            MapEntity raft = Play.FindOnMap("Empty Raft");

            Play.HarvestFromPanel(raft.positionOnMap);

            Assert.Null(Play.FindOnMap("Empty Raft"));
            Assert.Equal(new[] { 3, 2 }, new[] { Play.Stock("Pine Log"), Play.Stock("Reed Fiber") });
        }

        /// <summary>A dwelling of oak and reed built by Ada, whose materials have all gone into it.</summary>
        private static Building.Building FinishedDwelling()
        {
            Setup.Survival("1234");
            Play.Bring("Oak Log", 4);
            Play.Bring("Reed Fiber", 4);
            Building.Building dwelling = Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value);
            Play.WorkOnSite(dwelling, "Ada");
            return dwelling;
        }

    }
}

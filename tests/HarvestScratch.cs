using System;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Map;
using Jalmeria.UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class HarvestScratch
    {
        private readonly ITestOutputHelper output;
        public HarvestScratch(ITestOutputHelper output) { this.output = output; }

        [Theory]
        [InlineData("Farming Building")]
        [InlineData("Fishing Building")]
        [InlineData("Quarry")]
        [InlineData("Mine")]
        public void Prod(string name)
        {
            var err = new System.IO.StringWriter();
            var old = Console.Error;
            Console.SetError(err);
            try
            {
                Setup.Survival("1234");
                if (name == "Mine") { var w = Play.StandingBuilding("Workshop"); output.WriteLine("workshop " + (w != null && !w.IsBeingBuilt())); }
                var b = Play.StandingBuilding(name);
                output.WriteLine(name + " " + (b == null ? "none" : b.IsBeingBuilt() ? "site" : "standing at " + b.positionOnMap.x + "," + b.positionOnMap.y));
                if (b != null && !b.IsBeingBuilt())
                {
                    var v = UI.VillagerUI.VillagerSelector.Instance.SelectedVillager;
                    output.WriteLine(Report.Village());
                    output.WriteLine("ui permitted " + InteractionManager.Instance.UIInteractionPermitted + " map " + InteractionManager.Instance.MapInteractionPermitted);
                    var bd = Play.ShowBuildingDetails(b);
                    output.WriteLine("bd active " + bd.gameObject.activeInHierarchy + " fbd " + bd.farmingBuildingDetails.GetType().Name + " active " + bd.farmingBuildingDetails.gameObject.activeInHierarchy + " same tool bd " + (Scenes.Find<Village.Manager.DefaultTool>().buildingDetails == bd) + " bdb same " + (typeof(BuildingDetails).GetField("building", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(bd) == (object)b) + " all " + string.Join(";", Village.Village.Instance.levelMap.GetEntityComponentsAtPos<Building.Building>(MapUtility.GetCenterPosition(b)).Select(x => x.name + " ghost " + x.ghost + " built " + x.IsBeingBuilt())) + " fb " + typeof(UI.Tab.Content.FarmingBuildingDetails).GetField("farmingBuilding", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(bd.farmingBuildingDetails) + " type " + typeof(Village.Manager.AbstractMapInteractionTool).GetField("selectedEntityType", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(Scenes.Find<Village.Manager.DefaultTool>()) + " cur " + Village.Village.Instance.mapInteractionManager.CurrentTool);
                    bd.SetData(b);
                    output.WriteLine("after setdata fb " + typeof(UI.Tab.Content.FarmingBuildingDetails).GetField("farmingBuilding", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(bd.farmingBuildingDetails) + " comp " + b.GetComponent<Building.FarmingBuilding>() + " dw " + b.GetComponent<Building.Dwelling>()+ " wh " + b.GetComponent<Building.Warehouse>()+ " ws " + b.GetComponent<Building.Workshop>() + " built " + b.IsBeingBuilt());
                    InteractionManager.Instance.SetAllInteractionsPermitted(true);
                    var q = b.GetComponent<Building.Quarry>();
                    if (q != null) output.WriteLine("quarry cells " + string.Join(" ", q.cellsToDigCoords.Select(c => { var p = b.positionOnMap + c; return p.x + "," + p.y + "[" + string.Join("/", Village.Village.Instance.levelMap.EntitiesByPos[p.x][p.y].Select(e => e.name)) + "]"; })) + " products " + string.Join(",", q.GetProducts().Select(x => x.name)) + " next " + q.nextCellToDigIndex);
                    Play.Produce(b);
                    output.WriteLine("msg " + Scenes.Find<BuildingDetails>().farmingBuildingDetails.messageText.text);
                    output.WriteLine(Report.Village());
                }
            }
            finally { Console.SetError(old); output.WriteLine(err.ToString()); }
        }
    }
}

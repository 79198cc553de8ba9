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
    public class HarvestTests
    {
        private readonly ITestOutputHelper output;
        public HarvestTests(ITestOutputHelper output) { this.output = output; }

        void Try(string name)
        {
            MapEntity e = Play.FindOnMap(name);
            if (e == null) { output.WriteLine("no " + name); return; }
            var v = UI.VillagerUI.VillagerSelector.Instance.SelectedVillager;
            int t = v.actionTime;
            var panel = Play.OpenHarvestDetails(e.positionOnMap);
            output.WriteLine(name + " at " + e.positionOnMap.x + "," + e.positionOnMap.y + " panel " + (panel != null) + " msg " + panel?.messageText.text + " key " + panel?.nameText.Key + " frames " + string.Join(",", panel?.productItemFrames.Where(f => f.gameObject.activeSelf).Select(f => f.quantityText.text) ?? new string[0]));
            if (panel != null) { panel.HarvestIfPossible(); Engine.PlayFrames(200); }
            output.WriteLine("  time " + t + " -> " + v.actionTime + " entity alive " + (e != null) + " tool " + v.EquippedTool?.GetComponent<Item.Tool.ToolInstance>()?.remainingUses);
            output.WriteLine(Report.Village());
        }

        [Fact]
        public void Scratch()
        {
            var err = new System.IO.StringWriter();
            var old = Console.Error;
            Console.SetError(err);
            try
            {
                Setup.Survival("1234");
                Try("Oak Tree");
                Play.GiveTool("Stone Axe");
                Try("Oak Tree");
                Try("Crate");
                Play.SelectVillager("Cleo");
                Try("Fish Shoal");
                Play.GiveTool("Stone Fishing Rod");
                Try("Fish Shoal");
                output.WriteLine("lizard " + Engine.PlayUntil(() => Play.FindOnMap("Lizard") != null, 5000));
                Try("Lizard");
                output.WriteLine("animals " + Village.Village.Instance.animalsHarvested);
                Try("Fertile Soil");
                Try("Reeds");
                var r = Play.FindOnMap("Reeds");
                Play.Hover(r.positionOnMap);
                Engine.PlayFrames(50);
                output.WriteLine("tooltip active " + UIManager.Instance.harvestTooltip.gameObject.activeSelf);
                Play.ClickCell(r.positionOnMap, UnityEngine.EventSystems.PointerEventData.InputButton.Left);
                Engine.PlayFrames(200);
                output.WriteLine("reeds gone " + (r == null) + " " + Report.Village());
            }
            finally { Console.SetError(old); output.WriteLine(err.ToString()); }
        }
    }
}

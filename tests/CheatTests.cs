using System;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Save;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class CheatTests
    {
        private readonly ITestOutputHelper output;
        public CheatTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            var err = new System.IO.StringWriter();
            Console.SetError(err);
            try
            {
                Setup.Survival();
                Village.Village v = Village.Village.Instance;
                Type("immune");
                Vector2I? pos = Play.FindSite("Dwelling");
                var b = Play.PlaceSite("Dwelling", pos.Value);
                output.WriteLine("built " + b.IsBeingBuilt() + " struct " + b.CurrentStructure + " res " + b.buildingProcess.windResistance);
                Type("immune");
                output.WriteLine("warn so far: " + err);
                Type("funnel");
                Engine.PlayFrames(10);
                output.WriteLine("wind " + v.windManager.Strength + " en ");
                Engine.PlayFrames(1000);
                output.WriteLine("wind " + v.windManager.Strength + " struct " + (b == null ? "destroyed" : b.CurrentStructure.ToString()) + " perm " + InteractionManager.Instance.MapInteractionPermitted);
                var b2 = Play.FinishedBuilding("Warehouse");
                output.WriteLine("buildings " + v.levelMap.ListMapEntitiesWithComponent<Building.Building>().Length);
                Type("flatten");
                Engine.PlayFrames(10);
                output.WriteLine("buildings " + v.levelMap.ListMapEntitiesWithComponent<Building.Building>().Length + " rubble " + v.levelMap.GetEntities().Count(e => e != null && e.name.Contains("Rubble")));
                Type("windy");
                Play.EndTurn();
                output.WriteLine("turn " + v.levelMap.calendar.turn + " storm panel " + UI.UIManager.Instance.journalWindow.stormReportPanel.gameObject.activeSelf);
                Type("winall");
                output.WriteLine("cleared " + string.Join(",", CampaignManager.Instance.ScenarioDatas.Select(d => d.cleared)));
                Type("nullify");
                output.WriteLine("cleared " + string.Join(",", CampaignManager.Instance.ScenarioDatas.Select(d => d.cleared)));
            }
            finally { Console.SetError(Console.Out); output.WriteLine(err.ToString()); }
        }

        /// <summary>The code typed on the keyboard, a key press (and a frame) per letter.</summary>
        public static void Type(string code)
        {
            foreach (char c in code)
            {
                Play.PressKey(Enum.Parse<KeyCode>(c.ToString().ToUpperInvariant()));
            }
        }
    }
}

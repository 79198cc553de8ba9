using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class CameraTests
    {
        private readonly ITestOutputHelper output;
        public CameraTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Probe()
        {
            var err = new StringWriter();
            var old = Console.Error;
            Console.SetError(err);
            try
            {
            Setup.Survival("1234");
            TabSelector sel = Scenes.Find<TabSelector>();
            Play.Bring("Wheat Seeds", 3);
            Play.OpenPlantTab();
            Play.SelectPlantRecipe("Wheat Seeds");
            var map = Village.Village.Instance.levelMap;
            Vector2I cell = default;
            for (int i = 1; i < map.size - 1 && cell.x == 0; i++) for (int j = 1; j < map.size - 1; j++) { var p = new Vector2I(i, j); if (Jalmeria.Map.Plant.PlantUtil.IsFertilizable(p, map) && MapUtility.GetWaterHeight(p, map) == 0 && MapUtility.GetTopSoilLayer(map, p) != null && MapUtility.GetEntityOccupyingCenter(map, p) == null) { cell = p; break; } }
            Play.PlantAt(cell);
            sel.SelectedTabItem = null;
            Engine.PlayFrame();
            output.WriteLine("seed at " + cell.x + "," + cell.y + " : " + string.Join(",", map.EntitiesByPos[cell.x][cell.y].Select(e => e.name)));
            Play.ClickCell(cell, PointerEventData.InputButton.Left);
            Engine.PlayFrames(2);
            output.WriteLine($"seed left: alt={sel.AlternativeContent?.GetType().Name}");
            var hs = Scenes.Find<HandSownSeedDetails>();
            output.WriteLine($"seed: {hs?.titleText.Key} {hs?.plantedOnText.text}");

            // SelectionTool direct
            var b = Play.FinishedBuilding("Dwelling");
            var st = Scenes.Find<Jalmeria.Village.Manager.SelectionTool>();
            var c = map.GetCell(MapUtility.GetCenterPosition(b));
            try { st.MouseEnterCell(c); st.MouseDownOnCell(c, PointerEventData.InputButton.Left); Engine.PlayFrames(3); output.WriteLine("sel ok " + sel.SelectedTabItem?.name); }
            catch (Exception e) { output.WriteLine("sel: " + e); }
            }
            finally { Console.SetError(old); output.WriteLine(err.ToString()); }
        }
    }
}

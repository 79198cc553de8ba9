using System.Linq;
using Jalmeria.Example;
using Jalmeria.UI.Tab.Content;
using Xunit;
using Xunit.Abstractions;
using UnityEngine;

namespace Jalmeria.Tests
{
    public class BuildTests
    {
        private readonly ITestOutputHelper output;
        public BuildTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Probe()
        {
            Setup.Survival("1234");
            var v = Village.Village.Instance;
            var m = v.levelMap;
            foreach (var n in Content.Buildings.Keys) { var b = Content.Buildings[n]; var list = Enumerable.Range(0, m.size - b.physicsModel.Width + 1).SelectMany(x => Enumerable.Range(0, m.size - b.physicsModel.Height + 1).Select(y => new Vector2I(x, y))).Where(p => Play.IsFreeSite(b, p)).ToList(); output.WriteLine(n + " " + list.Count + ": " + string.Join(" ", list)); }
            Play.Bring("Oak Log", 40);
            Play.Bring("Reed Fiber", 20);
            Play.Bring("Granite Stone", 20);
            foreach (string name in new[] { "Dwelling", "Warehouse", "Workshop", "Farming Building", "Fishing Building", "Mine", "Quarry" })
            {
                var pos = Play.FindSite(name);
                output.WriteLine("stock: " + string.Join(", ", v.GetItemInstances().GroupBy(i => i.item.name).Select(g => g.Key + " " + g.Sum(i => i.quantity))));
                output.WriteLine(name + " at " + pos);
                foreach (var it in v.GetItemInstances()) output.WriteLine("   " + it.item.name + " " + it.quantity + " at " + it.GetComponent<Jalmeria.Map.MapEntity>().positionOnMap + " wh " + it.inWarehouse + " id " + it.GetHashCode());
                if (pos == null) { var b = Content.Buildings[name]; var ok = BuildingUtility.ManageConstraints(b, v.levelMap, new Vector2I(11, 20), false, out var fb); output.WriteLine(" cons " + ok + " " + string.Join(",", fb) + " pm " + b.physicsModel.Width + " c " + b.constraints.Length); }
                if (pos == null) continue;
                var site = Play.PlaceSite(name, pos.Value);
                output.WriteLine(" site " + site + " feedback " + string.Join(",", Play.BuildFeedback()) + " msg " + Scenes.Find<BuildTabContent>().startSiteMessage.text);
                if (site == null) continue;
                for (int i = 0; i < 10 && site.IsBeingBuilt(); i++)
                {
                    var worker = v.Villagers.FirstOrDefault(x => x.actionTime > 0);
                    if (worker == null) { Play.EndTurn(); continue; }
                    int h = Play.WorkOnSite(site, worker.name.Replace("(Clone)", ""));
                    output.WriteLine(" " + worker.name + " worked " + h + " spent " + site.spentBuildTime + "/" + site.requiredBuildTime);
                }
            }
            output.WriteLine("dwellings " + v.Dwellings.Count + " warehouses " + v.Warehouses.Count);
            output.WriteLine("stock: " + string.Join(", ", v.GetItemInstances().GroupBy(i => i.item.name).Select(g => g.Key + " " + g.Sum(i => i.quantity))));
        }
    }
}

using System.Linq;
using Jalmeria.Example;
using Jalmeria.UI.Tab.Content;
using Xunit;
using UnityEngine;
using Xunit.Abstractions;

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
            var d = Scenes.Find<Jalmeria.UI.BuildingDetails>();
            var sd = d.buildingSiteDetails;
            output.WriteLine("awoken " + typeof(Component).GetField("awoken", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(sd) + " details root " + (d.transform.parent == null) + " first " + (d.firstPanel.name) + " site " + sd.name + " parent " + sd.transform.parent?.name + " 5h " + sd.spend5HButton.name + " active " + sd.spend5HButton.gameObject.activeSelf + " subs1 " + (sd.spend1HButton.GetComponentInChildren<Jalmeria.UI.ProgressBarAnim>(true).animationEndedListeners != null) + " subsmax " + (sd.spendMaxTimeButton.GetComponentInChildren<Jalmeria.UI.ProgressBarAnim>(true).animationEndedListeners != null) + " pba " + (sd.spend5HButton.GetComponentInChildren<Jalmeria.UI.ProgressBarAnim>(true) != null));
            Play.Bring("Oak Log", 10);
            Play.Bring("Reed Fiber", 10);
            output.WriteLine("stock: " + string.Join(", ", v.GetItemInstances().GroupBy(i => i.item.name).Select(g => g.Key + " " + g.Sum(i => i.quantity))));
            System.Console.Error.WriteLine("MARK before place");
            var pos = Play.FindSite("Dwelling").Value;
            var site = Play.PlaceSite("Dwelling", pos);
            output.WriteLine("site " + site + " feedback " + string.Join(",", Play.BuildFeedback()));
            output.WriteLine("stock: " + string.Join(", ", v.GetItemInstances().GroupBy(i => i.item.name).Select(g => g.Key + " " + g.Sum(i => i.quantity))));
            if (site != null)
            {
                output.WriteLine("spent " + site.spentBuildTime + "/" + site.requiredBuildTime);
                System.Console.Error.WriteLine("MARK before work");
                int h = Play.WorkOnSite(site, "Ada");
                output.WriteLine("worked " + h + " spent " + site.spentBuildTime + "/" + site.requiredBuildTime + " dwellings " + v.Dwellings.Count);
            }
        }
    }
}

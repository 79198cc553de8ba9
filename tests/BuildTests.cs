using System.Linq;
using Jalmeria.Example;
using Jalmeria.UI.Tab.Content;
using Xunit;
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
            Play.Bring("Oak Log", 10);
            Play.Bring("Reed Fiber", 10);
            output.WriteLine("stock: " + string.Join(", ", v.GetItemInstances().GroupBy(i => i.item.name).Select(g => g.Key + " " + g.Sum(i => i.quantity))));
            var pos = Play.FindSite("Dwelling").Value;
            var site = Play.PlaceSite("Dwelling", pos);
            output.WriteLine("site " + site + " feedback " + string.Join(",", Play.BuildFeedback()));
            output.WriteLine("stock: " + string.Join(", ", v.GetItemInstances().GroupBy(i => i.item.name).Select(g => g.Key + " " + g.Sum(i => i.quantity))));
            if (site != null)
            {
                output.WriteLine("spent " + site.spentBuildTime + "/" + site.requiredBuildTime);
                int h = Play.WorkOnSite(site, "Ada");
                output.WriteLine("worked " + h + " spent " + site.spentBuildTime + "/" + site.requiredBuildTime + " dwellings " + v.Dwellings.Count);
            }
        }
    }
}

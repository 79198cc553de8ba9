using System.Linq;
using Jalmeria.Example;
using Jalmeria.Save;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 1: a new survival game from the title menu.</summary>
    public class NewGameTests
    {
        [Fact]
        public void NewGameFromTheMenuRunsTheFirstTurnWithTheTeamOnTheIsland()
        {
            Setup.Survival("1234");

            Village.Village village = Village.Village.Instance;
            Assert.True(village.run);
            Assert.Equal(new[] { "Ada", "Bram", "Cleo" }, village.Villagers.Select(v => v.name.Replace("(Clone)", "")).ToArray());
            Assert.Equal("1234", GlobalControl.Instance.seed);
            Assert.Contains(village.levelMap.GetEntities(), e => e.GetComponent<Map.Terrain>() != null);
        }

        [Fact]
        public void TheSameSeedGivesTheSameIsland()
        {
            Setup.Survival("abc");
            string first = Report.Island();
            Setup.Survival("abc");
            Assert.Equal(first, Report.Island());
            Setup.Survival("abd");
            Assert.NotEqual(first, Report.Island());
        }
    }
}

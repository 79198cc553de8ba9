/*
 * Checks that game actions update Steam stats and achievements only when the build's steamVersion
 * flag is set, and that typing "wipe" clears them only on such a build. Each test begins in
 * SurvivalOnSteam, which restarts the title scene, sets the flag, marks the Steam API available
 * and empties the store before a survival game with seed 1234 starts. Later reads through Stat and
 * Achievements therefore see only what this test caused.
 */
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Save;
using Steamworks;
using Xunit;
using Id = Jalmeria.Steam.AchievementManager.AchievementId;

namespace Jalmeria.Tests
{
    /// <summary>Job 18: Steam stats and achievements, sent only by a Steam build.</summary>
    public class SteamTests
    {
        [Fact]
        public void ASteamBuildCountsStatsAndUnlocksAchievementsThatTheResetCheatClears()
        {
            Village.Village village = SurvivalOnSteam(true);
            Play.HarvestFromPanel(Play.FindOnMap("Crate").positionOnMap);
            Play.FinishedBuilding("Dwelling");
            // Summed before the turn ends, so the expected wasted-time stat is the action time the
            // villagers still hold when EndTurn runs.
            int unspent = village.Villagers.Sum(v => v.actionTime);
            Play.EndTurn();

            // Select keeps the order of the name array: one crate opened, spent time 1, wasted
            // time equal to the unspent sum, and a longest run of 1.
            Assert.Equal(new[] { 1, 1, unspent, 1 }, new[] { Content.CratesOpenedStat, Content.TotalSpentTimeStat, Content.TotalWastedTimeStat, Content.LongestRunStat }.Select(Stat));
            Assert.Equal(new[] { Id.FirstBuilding }, Achievements());

            Type("wipe");
            Assert.Equal(0, Stat(Content.CratesOpenedStat));
            Assert.Empty(Achievements());
        }

        [Fact]
        public void AnotherBuildSendsNothingAndItsResetCheatClearsNothing()
        {
            Village.Village village = SurvivalOnSteam(false);
            // Values written straight into the store. A non-Steam build neither adds to them nor
            // wipes them, so they read back as 5 and DieTutorial.
            SteamUserStats.SetStat(Content.TotalSpentTimeStat, 5);
            SteamUserStats.SetAchievement(Id.DieTutorial.ToString());
            Play.HarvestFromPanel(Play.FindOnMap("Crate").positionOnMap);
            Play.FinishedBuilding("Dwelling");
            Play.EndTurn();
            Type("wipe");

            Assert.Equal(new[] { 0, 5, 0, 0 }, new[] { Content.CratesOpenedStat, Content.TotalSpentTimeStat, Content.TotalWastedTimeStat, Content.LongestRunStat }.Select(Stat));
            Assert.Equal(new[] { Id.DieTutorial }, Achievements());
        }

        [Fact]
        public void ASurvivalGameWhoseWinObjectiveIsReachedShowsTheVictoryPanelAndUnlocksItsAchievements()
        {
            Village.Village village = SurvivalOnSteam(true);
            Play.StandingBuilding("Workshop");
            Building.Building mine = Play.StandingBuilding("Mine");
            // Nine of the vein's ore in stock; the mine digs the tenth.
            Play.Bring(village.levelMap.GetEntityComponentAtPos<Map.OreVein>(mine.positionOnMap).oreItem.item.name, 9);
            // Unity appends "(Clone)" to instantiated objects, so it is stripped before the name
            // is matched. The villager picked is the one with the most action time left.
            Play.SelectVillager(village.Villagers.OrderByDescending(v => v.actionTime).First().name.Replace("(Clone)", ""));
            // Snapshot taken so that Except keeps only the achievements unlocked by this
            // production. Except also keeps enum order, which the expected array follows.
            Id[] before = Achievements();
            Play.Produce(mine);

            Assert.True(Scenes.Find<UI.SurvivalVictoryPanel>().gameObject.activeSelf);
            Assert.Equal(new[] { Id.SurvivalShipWin, Id.AnimalCare }, Achievements().Except(before));
        }

        /// <summary>A new survival game on a Steam build (with the Steam client running) or another build; Steam's store starts empty.</summary>
        private static Village.Village SurvivalOnSteam(bool steam)
        {
            Setup.Title();
            GlobalControl.Instance.steamVersion = steam;
            SteamAPI.Available = true;
            // The true argument also clears achievements, so no earlier test leaves any behind.
            SteamUserStats.ResetAllStats(true);
            Play.NewSurvivalGame("1234");
            return Village.Village.Instance;
        }

        /// <summary>The cheat code typed, a key press per letter.</summary>
        private static void Type(string code)
        {
            foreach (char c in code)
            {
                // KeyCode names single letters in upper case, so each char is upper-cased before
                // parsing. A digit or symbol has no such name, and Enum.Parse throws.
                Play.PressKey(System.Enum.Parse<UnityEngine.KeyCode>(c.ToString().ToUpperInvariant()));
            }
        }

        private static int Stat(string name)
        {
            SteamUserStats.GetStat(name, out int value);
            return value;
        }

        private static Id[] Achievements()
        {
            // An achievement counts only when the lookup succeeds and its flag is set.
            return System.Enum.GetValues<Id>().Where(id => SteamUserStats.GetAchievement(id.ToString(), out bool achieved) && achieved).ToArray();
        }
    }
}

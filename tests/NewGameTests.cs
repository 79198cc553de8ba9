/*
 * Builds new survival games through the title menu the way a player would, then checks what
 * reached the generator, the global settings and the level controller. Option buttons are clicked
 * through their pointer handlers, villagers are recruited on the team panel, a seed is typed and
 * the start button clicked, and then the level is awaited. The helpers at the end share this path:
 * Choose and Click press buttons, Recruit and StartGame drive the team panel, and NewGame does all
 * of it with Custom difficulty. Each of these helpers plays at least one frame after acting, so
 * the UI has reacted before the next step. Islands are compared as text through Report.Island.
 */
using System;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.ProcGen;
using Jalmeria.Save;
using Jalmeria.UI;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Preset = Jalmeria.UI.TitleScreen.DifficultyButton.DifficultyPreset;
using Size = Jalmeria.NewSurvivalGameParameters.IslandSize;
using Distribution = Jalmeria.NewSurvivalGameParameters.ResourceDistribution;
using Frequency = Jalmeria.NewSurvivalGameParameters.StormFrequency;

namespace Jalmeria.Tests
{
    /// <summary>Job 1: a new survival game from the title menu.</summary>
    public class NewGameTests
    {
        [Fact]
        public void NewGameFromTheMenuRunsTheFirstTurnWithTheChosenSettingsAndTeam()
        {
            Setup.Title();
            // Custom difficulty is picked first, so the size, season and storm-frequency clicks
            // that follow are kept for the game.
            Choose<DifficultyButton>(b => b.data == Preset.Custom);
            Choose<IslandSizeButton>(b => b.data == Size.Large);
            Choose<SeasonButton>(b => b.data == Climate.Season.SUMMER);
            Choose<StormFrequencyButton>(b => b.data == Frequency.Frequent);
            Recruit(3);
            StartGame("1234");
            Play.WaitForLevel();

            Village.Village village = Village.Village.Instance;
            Assert.True(village.run);
            // Spawned villagers carry the (Clone) suffix, which is stripped before comparing them
            // with the recruited order.
            Assert.Equal(new[] { "Ada", "Bram", "Cleo" }, village.Villagers.Select(v => v.name.Replace("(Clone)", "")).ToArray());
            Assert.Equal("1234", GlobalControl.Instance.seed);
            Assert.Equal(GameConstants.GameDifficulty.Custom, GlobalControl.Instance.gameDifficulty);
            // The Large size is checked through the share of cells at or above altitude 0, which
            // must lie between 0.22 and 0.28.
            Assert.InRange(EmergedShare(), 0.22f, 0.28f);
            Assert.Equal(Climate.Season.SUMMER, village.levelMap.calendar.Season);
            // The calendar counts turns from 0, while the turn counter text shows 1.
            Assert.Equal(0, village.levelMap.calendar.DisplayTurn);
            Assert.Equal("1", TurnComponent.Instance.turnCountText.text);
            // With frequent storms, the first storm is planned 3 to 6 turns away.
            Assert.InRange(LevelController.Instance.PlannedStormsDistance[0], 3, 6);
        }

        [Fact]
        public void TheTypedSeedAndItsNumericFormGiveTheSameIsland()
        {
            // NewGame returns the island's cell report, so equal strings mean equal islands.
            string island = NewGame("abc");
            // The same number in every run.
            long numeric = 2147580002;
            // A text seed is shown as its numeric form followed by the typed text in brackets.
            Assert.Equal("Seed: " + numeric + " (abc)", Village.Village.Instance.seedInfoText.text);
            Assert.Equal(island, NewGame("abc"));

            // Typing that number gives the same island, shown without the brackets.
            Assert.Equal(island, NewGame(numeric.ToString()));
            Assert.Equal("Seed: " + numeric, Village.Village.Instance.seedInfoText.text);
            // Changing one character of the seed gives a different island.
            Assert.NotEqual(island, NewGame("abd"));

            // An empty seed box draws a numeric seed, which the game then shows as typed.
            NewGame("");
            // The drawn seed fits the unsigned 32-bit range.
            Assert.InRange(long.Parse(GlobalControl.Instance.seed), 0L, uint.MaxValue);
            Assert.Equal("Seed: " + GlobalControl.Instance.seed, Village.Village.Instance.seedInfoText.text);
        }

        /// <summary>
        /// Land rises from the sea: no dry cell stands at the sea's altitude 0, nor more than the
        /// generator's step below a dry neighbour on its south side (the next row or column).
        /// </summary>
        [Fact]
        public void NoDryCellLiesAtSeaLevelOrFurtherBelowItsSouthernNeighbourThanTheGeneratorsStep()
        {
            // A fixed seed makes the checked island the same on every run.
            Setup.Survival("1");
            Map.LevelMap map = Village.Village.Instance.levelMap;
            int step = Content.MapGenerator.southToNorthMaxNegativeAltDiff;
            // A cell counts as dry when it lies on the map and has no water height.
            Func<Vector2I, bool> dry = c => map.IsValidPosition(c) && Map.MapUtility.GetWaterHeight(c, map) == 0;
            // Index i maps to x = i / size and y = i % size, covering every cell once; with size
            // 4, for example, i = 6 gives (1, 2).
            Vector2I[] land = Enumerable.Range(0, map.size * map.size).Select(i => new Vector2I(i / map.size, i % map.size)).Where(dry).ToArray();

            Assert.All(land, c => Assert.True(map.GetCell(c).Altitude > 0));
            // For each dry cell, a dry neighbour at x+1 or y+1 may stand at most step above it.
            Assert.DoesNotContain(land, c => new[] { new Vector2I(c.x + 1, c.y), new Vector2I(c.x, c.y + 1) }
                .Any(n => dry(n) && map.GetCell(n).Altitude - map.GetCell(c).Altitude > step));
        }

        /// <summary>
        /// Each row pairs a size and a distribution with the spread expected for it: Optimal draws
        /// exactly the ideal, Fair up to halfway to each extreme, and Random anywhere out to the
        /// extremes.
        /// </summary>
        [Theory]
        [InlineData(Size.Small, Distribution.Optimal, 0f)]
        [InlineData(Size.Medium, Distribution.Fair, 0.5f)]
        [InlineData(Size.Large, Distribution.Random, 1f)]
        public void TheIslandSizeAndResourceDistributionReachTheGenerator(Size size, Distribution distribution, float spread)
        {
            NewGame("1234", () =>
            {
                Choose<IslandSizeButton>(b => b.data == size);
                Choose<ResourceDistributionButton>(b => b.data == distribution);
            });

            // The size is the share of land; each biome proportion is drawn within its spread.
            Assert.Equal((int)size / 100f, Content.MapGenerator.emergedCellsProportion);
            // The island's real share of land may miss the target by up to 0.03 either way.
            Assert.InRange(EmergedShare(), (int)size / 100f - 0.03f, (int)size / 100f + 0.03f);
            MapGenerator generator = Content.MapGenerator;
            ProportionDatas datas = Content.ProportionDatas;
            (ProportionDatas.ProportionData data, float drawn)[] proportions =
            {
                (datas.lowBiomes, generator.lowBiomesProportion), (datas.swamp, generator.swampProportion), (datas.clay, generator.clayProportion),
                (datas.vegetal, generator.vegetalProportion), (datas.grassland, generator.grasslandProportion), (datas.forestBorder, generator.forestBorderProportion),
            };
            foreach ((ProportionDatas.ProportionData data, float drawn) in proportions)
            {
                // The allowed range scales the gap between the ideal and each extreme by spread:
                // ideal 0.4, low 0.2 and high 0.6 with spread 0.5 give 0.3 to 0.5. The 1e-5 margin
                // absorbs float rounding.
                Assert.InRange(drawn, data.ideal - spread * (data.ideal - data.lowExtreme) - 1e-5f, data.ideal + spread * (data.highExtreme - data.ideal) + 1e-5f);
            }
            // Only Optimal must draw every proportion exactly at its ideal; with the other
            // distributions, not all of them may land there.
            Assert.Equal(distribution == Distribution.Optimal, proportions.All(p => p.drawn == p.data.ideal));
        }

        [Theory]
        [InlineData(Preset.Peaceful, GameConstants.GameDifficulty.Peaceful, -1)]
        [InlineData(Preset.Normal, GameConstants.GameDifficulty.Normal, 8)]
        [InlineData(Preset.Merciless, GameConstants.GameDifficulty.Merciless, 3)]
        public void APresetSetsTheDifficultyAndPlansStormsAndTheFirstRaft(Preset preset, GameConstants.GameDifficulty difficulty, int minStormDelay)
        {
            // Custom settings and the typed seed are left aside by a preset.
            NewGame("abc", () =>
            {
                // Large is clicked before the preset, to show that the preset drops it.
                Choose<IslandSizeButton>(b => b.data == Size.Large);
                Choose<DifficultyButton>(b => b.data == preset);
            });

            Assert.Equal(difficulty, GlobalControl.Instance.gameDifficulty);
            // The preset replaces the typed seed.
            Assert.NotEqual("abc", GlobalControl.Instance.seed);
            // The land proportion is 0.2, despite the earlier Large click.
            Assert.Equal(0.2f, Content.MapGenerator.emergedCellsProportion);
            // For every preset, the first raft is planned 3 to 5 turns away.
            Assert.InRange(LevelController.Instance.nextRaftDistance, 3, 5);
            int[] storms = LevelController.Instance.PlannedStormsTurn;
            if (minStormDelay == -1)
            {
                // Peaceful plans no storms at all, so both storm lookups return null and the test
                // ends here.
                Assert.Null(storms);
                Assert.Empty(LevelController.Instance.PlannedStormsDistance);
                Assert.Null(LevelController.Instance.GetStorm());
                Assert.Null(LevelController.Instance.GetNextStormPrefab());
                return;
            }
            // Storms are planned gap after gap until the last is at least eight turns ahead.
            int turn = Village.Village.Instance.levelMap.calendar.turn;
            // Prepending the current turn pairs each storm with the one before it, and the first
            // storm with now: turn 0 with storms 4 and 9 gives gaps 4 and 5.
            int[] gaps = storms.Zip(storms.Prepend(turn), (next, previous) => next - previous).ToArray();
            Assert.All(gaps, gap => Assert.InRange(gap, minStormDelay, minStormDelay + 3));
            Assert.True(storms[^1] - turn >= LevelController.MIN_STORM_GENERATION_DISTANCE);
            // The storm before the last is still short of that distance, so planning stopped as
            // soon as the distance was reached.
            Assert.True(storms.Length == 1 || storms[^2] - turn < LevelController.MIN_STORM_GENERATION_DISTANCE);
        }

        [Fact]
        public void TheGameStartsOnlyWithAFullTeamInTheOrderRecruited()
        {
            // Start stays blocked until three villagers are recruited, and the team keeps recruit
            // order, with removals closing the gap.
            Setup.Title();
            TeamSelectionPanel team = Scenes.Find<TeamSelectionPanel>();
            // A click on an entry selects its villager; on a locked villager's, it is refused.
            CharacterListItem[] items = team.characterList.GetComponentsInChildren<CharacterListItem>();
            // The second entry is clicked, then the entry of a locked villager; only the second
            // entry is expected to show its selection arrow.
            Click(items[1].gameObject);
            Click(items.First(i => i.Villager == Content.Gus).gameObject);
            Assert.True(items[1].arrow.gameObject.activeSelf);
            Recruit(2);
            Assert.False(team.startGameButton.interactable);
            Assert.Equal("Recruited 2 / 3", team.startGameButtonText.text);
            // With only two recruited, the start click leaves the survival menu in place after 20
            // frames.
            StartGame("1234");
            Engine.PlayFrames(20);
            Assert.NotNull(Scenes.Find<SurvivalMenu>());

            // Recruit adds only those not yet in the team; the team has three places, so the
            // fourth villager is refused.
            Recruit(4);
            Assert.Equal(Content.Villagers.Take(3), team.SelectedTeam);
            // Removing the second villager moves the later ones up and leaves the empty place at
            // the end.
            team.ToggleCharacterRecruited(Content.Villagers[1]);
            Assert.Equal(new[] { Content.Villagers[0], Content.Villagers[2], null }, team.SelectedTeam);
            Assert.False(team.startGameButton.interactable);
            // Recruiting another villager fills the free place and enables start again.
            team.ToggleCharacterRecruited(Content.Villagers[3]);
            Assert.True(team.startGameButton.interactable);
            Assert.Equal("Start game", team.startGameButtonText.text);

            StartGame("1234");
            Play.WaitForLevel();
            // The game's villagers follow the team's order: indices 0, 2 and 3.
            Assert.Equal(new[] { 0, 2, 3 }.Select(i => Content.Villagers[i].name), Village.Village.Instance.Villagers.Select(v => v.name));
        }

        /// <summary>A new game from the menu with custom settings changed by the given clicks; returns the island's cells.</summary>
        private static string NewGame(string seed, Action choose = null)
        {
            Setup.Title();
            Choose<DifficultyButton>(b => b.data == Preset.Custom);
            // The choices run after Custom is picked, so a preset clicked inside them replaces
            // Custom.
            choose?.Invoke();
            Recruit(3);
            StartGame(seed);
            Play.WaitForLevel();
            // Everything before the first line break of the report is dropped, and the islands are
            // compared on the rest.
            return Report.Island().Substring(Report.Island().IndexOf('\n'));
        }

        /// <summary>A click on the menu's option button that matches.</summary>
        private static void Choose<T>(Func<T, bool> which) where T : NewSurvivalGamePanelButton
        {
            // Takes the first matching button among the survival menu's children; First throws if
            // none matches.
            T button = Scenes.Find<SurvivalMenu>().GetComponentsInChildren<T>().First(which);
            Click(button.gameObject);
        }

        /// <summary>The first villagers of the team selection list recruited, those not recruited yet.</summary>
        private static void Recruit(int count)
        {
            TeamSelectionPanel team = Scenes.Find<TeamSelectionPanel>();
            // Villagers already in the team are skipped, because toggling them would remove them.
            foreach (Village.Villager villager in Content.Villagers.Take(count).Where(v => !team.SelectedTeam.Contains(v)))
            {
                team.ToggleCharacterRecruited(villager);
            }
            Engine.PlayFrame();
        }

        /// <summary>The seed typed, then the team panel's start button, which starts the survival menu's game.</summary>
        private static void StartGame(string seed)
        {
            Scenes.Find<SurvivalMenu>().seedInput.text = seed;
            TeamSelectionPanel team = Scenes.Find<TeamSelectionPanel>();
            Click(team.startGameButton.gameObject);
        }

        private static void Click(GameObject target)
        {
            // A single click goes straight to every pointer-click handler on the object, with no
            // raycast, and then a frame lets the UI react.
            PointerEventData click = new PointerEventData(EventSystem.current) { clickCount = 1 };
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(click);
            }
            Engine.PlayFrame();
        }

        /// <summary>The share of the island's cells above the sea.</summary>
        private static float EmergedShare()
        {
            Map.LevelMap map = Village.Village.Instance.levelMap;
            // Cells at altitude 0 or above count as emerged; the index maps to a cell as i / size,
            // i % size.
            int emerged = Enumerable.Range(0, map.size * map.size).Count(i => map.GetCell(i / map.size, i % map.size).Altitude >= 0);
            return emerged / (float)(map.size * map.size);
        }
    }
}

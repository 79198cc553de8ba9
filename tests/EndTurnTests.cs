/*
 * Drives a seeded survival game through whole turns with the shared Setup, Play and Engine
 * helpers, and checks what each night does: feeding, the cost of sleeping, deaths, rafts bringing
 * newcomers, storms, and the tips the journal picks. Every test starts from the same seed, so the
 * three starting villagers and the map positions read below belong to that seed. The private
 * helpers at the end read state back from the scene: the journal's texts, alerts under the report
 * manager's container, and trees and rafts on the map. Build turns god mode on only around one
 * placement, so the building is finished at once.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Map;
using Jalmeria.Save;
using Jalmeria.UI;
using Jalmeria.UI.Alert;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 12: the end of the turn (night, storms, the new day), and job 17's tips.</summary>
    public class EndTurnTests
    {
        [Fact]
        public void TheEndTurnKeyPlaysTheNightThenOpensTheJournalOfTheNewDay()
        {
            // The fixed layout and the villagers named in the asserts of every test here come from
            // this seed.
            Setup.Survival("1234");
            Calendar calendar = Village.Village.Instance.levelMap.calendar;
            // Space is held down for exactly one played frame and released before anything else
            // runs, so the key press is seen once.
            Input.SetKey(KeyCode.Space, true);
            Engine.PlayFrame();
            Input.SetKey(KeyCode.Space, false);
            // Hours are left: the game asks first.
            Assert.True(UI.Dialog.DialogManager.Instance.confirmDialog.gameObject.activeSelf);
            // Confirming starts the night, but 100 frames later it is still playing: the turn
            // counter has not moved and the end-turn button stays disabled.
            Play.Confirm();
            Engine.PlayFrames(100);
            Assert.Equal(0, calendar.turn);
            Assert.False(TurnComponent.Instance.button.enabled);

            // The night is over when the button is enabled again; PlayUntil's bound of 1000 frames
            // turns a night that never ends into a failed assert.
            Assert.True(Engine.PlayUntil(() => TurnComponent.Instance.button.enabled, 1000));
            Assert.Equal(1, calendar.turn);
            Assert.True(UIManager.Instance.journalWindow.gameObject.activeSelf);
            // The new day's journal shows the turn number and, with no dwelling built yet, the
            // dwelling tip's text.
            Assert.Contains("Turn 1", Texts());
            Assert.Contains("Build a dwelling so that your villagers sleep under a roof.", Texts());
            // Once the journal is open the player must be able to use the UI again.
            Assert.True(InteractionManager.Instance.UIInteractionPermitted);
        }

        /// <summary>A journal given an empty report, open, takes a change of language.</summary>
        [Fact]
        public void AnEmptyJournalTakesAChangeOfLanguage()
        {
            Setup.Survival("1234");
            // SetData(null) leaves the journal with no report, which is the case the change of
            // language below has to cope with.
            UIManager.Instance.journalWindow.SetData(null);
            Play.PressKey(KeyCode.J);
            Assert.True(UIManager.Instance.journalWindow.gameObject.activeSelf);
            // Setup.Errors gathers what is logged while the key press runs; an empty result means
            // no error came from the journal.
            Assert.Empty(Setup.Errors(() => Play.PressKey(KeyCode.F10)));
        }

        /// <summary>
        /// One unit fills one stomach. With 2 berries Ada and Bram eat, Cleo starves and 0 are
        /// left; with 5 berries all three eat and 5 - 3 = 2 are left.
        /// </summary>
        [Theory]
        [InlineData(2, 0, new[] { true, true, false })]
        [InlineData(5, 2, new[] { true, true, true })]
        public void FoodIsSharedOneUnitAtATimeUntilEachStomachIsFull(int food, int left, bool[] full)
        {
            // Bram cooks: one unit fills each stomach.
            Setup.Survival("1234");
            // Play.Bring puts this many of the item into stock before the night.
            Play.Bring("Berries", food);
            Play.EndTurn();
            List<Villager> villagers = Village.Village.Instance.Villagers;
            Assert.Equal(left, Village.Village.Instance.GetAvailableFoodQuantity());
            for (int i = 0; i < villagers.Count; i++)
            {
                // Each villager must carry exactly one of the two modifiers, so both are checked
                // against the same expected flag, one negated.
                Assert.Equal(full[i], villagers[i].modifiers.Contains(Content.Modifiers["fullStomachModifier"]));
                Assert.Equal(!full[i], villagers[i].modifiers.Contains(Content.Modifiers["starvingModifier"]));
            }
        }

        /// <summary>
        /// Each row gives a trait, the sleeping modifier it brings outdoors and Ada's health and
        /// hours after the night. ColdSensitive leaves her at 8, still high enough for the extra
        /// hour, so her time stays at 10; Fearful and Insomniac leave her at 9 health but only 9
        /// hours.
        /// </summary>
        [Theory]
        [InlineData(Villager.Trait.Lucky, "outdoorSleepingModifier", 9, 10)]
        [InlineData(Villager.Trait.WellClothed, "wellClothedOutdoorSleepingModifier", 10, 10)]
        [InlineData(Villager.Trait.ColdSensitive, "coldSensitiveOutdoorSleepingModifier", 8, 10)]
        [InlineData(Villager.Trait.Fearful, "fearfulOutdoorSleepingModifier", 9, 9)]
        [InlineData(Villager.Trait.Insomniac, "insomniacModifier", 9, 9)]
        public void SleepingOutdoorsCostsWhatTheTraitSays(Villager.Trait trait, string modifier, int health, int time)
        {
            Setup.Survival("1234");
            // Ten berries feed all three, so no starving modifier enters the health and hours
            // asserted.
            Play.Bring("Berries", 10);
            Villager ada = Village.Village.Instance.Villagers[0];
            // Her traits are replaced outright, so only the row's trait acts during the night.
            ada.traits = new[] { trait };
            Play.EndTurn();
            Assert.Contains(Content.Modifiers[modifier], ada.modifiers);
            Assert.Equal(health, ada.currentHealth);
            // Health of 8 and more gives an hour more.
            Assert.Contains(Content.Modifiers["highHealthModifier"], ada.modifiers);
            Assert.Equal(time, ada.actionTime);
        }

        [Fact]
        public void UnderARoofTheOutdoorCostIsSparedButNotTheNoise()
        {
            Setup.Survival("1234");
            Play.Bring("Berries", 10);
            List<Villager> villagers = Village.Village.Instance.Villagers;
            // Ada and Bram in the dwelling's two slots, as the housing tab puts them.
            Building.Dwelling dwelling = Build("Dwelling").GetComponent<Building.Dwelling>();
            dwelling.villagers[0] = villagers[0];
            dwelling.villagers[1] = villagers[1];
            // Ada is noisy and social; Bram shares her roof and Cleo sleeps outside.
            villagers[0].traits = new[] { Villager.Trait.Noisy, Villager.Trait.Social };
            Play.EndTurn();

            // Only Cleo, left without a roof, pays the outdoor cost.
            Assert.Equal(new[] { false, false, true }, villagers.Select(v => v.modifiers.Contains(Content.Modifiers["outdoorSleepingModifier"])));
            // Only Bram, who sleeps next to Ada, gets the noise modifier; the noisy villager does
            // not.
            Assert.Equal(new[] { false, true, false }, villagers.Select(v => v.modifiers.Contains(Content.Modifiers["sleepingWithNoisyVillagerModifier"])));
            Assert.Contains(Content.Modifiers["socialModifer"], villagers[0].modifiers);
        }

        /// <summary>
        /// No food is brought, so all three die on the third night. A raft 5 nights away is too
        /// late and the game is lost. With 3 the countdown ends that same night, as a distance of 1
        /// ends on the first night in the raft test, and Villagers is no longer empty.
        /// </summary>
        [Theory]
        [InlineData(5, true)]
        [InlineData(3, false)]
        public void StarvingVillagersDieAndTheGameIsLostUnlessARaftIsComing(int raftDistance, bool lost)
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            LevelController.Instance.nextRaftDistance = raftDistance;
            Play.EndTurn();
            Play.EndTurn();
            // Health 3: low health costs two hours.
            Assert.All(village.Villagers, v => Assert.Contains(Content.Modifiers["lowHealthModifier"], v.modifiers));
            Assert.Equal(new[] { 7, 7, 7 }, village.Villagers.Select(v => v.actionTime));
            Play.EndTurn();

            // Names are compared without the "(Clone)" suffix that Unity adds to instantiated
            // objects.
            Assert.Equal(new[] { "Ada", "Bram", "Cleo" }, village.DeadVillagers.Select(v => v.name.Replace("(Clone)", "")));
            // Each of the journal's three villager reports shows its dead icon.
            Assert.Equal(3, UIManager.Instance.journalWindow.villagerReportList.GetComponentsInChildren<UI.Journal.VillagerReportPanel>()
                .Count(p => p.deadIcon.activeSelf));
            // The dead-villagers alert reports the same villagers as the village's DeadVillagers
            // list.
            Assert.Equal(village.DeadVillagers, Alerts<DeadVillagersAlert>().Single().report.villagers);
            Assert.Equal(lost, village.gameOverPanel.gameObject.activeSelf);
            if (lost)
            {
                Assert.Equal("All your villagers died on day 3.", village.gameOverPanel.messageText.text);
            }
            else
            {
                // Villagers is read two frames after the night, by which time the raft's newcomers
                // are expected in it.
                Engine.PlayFrames(2);
                Assert.NotEmpty(village.Villagers);
            }
        }

        /// <summary>
        /// With room for 12 the raft brings one or two newcomers. With a cap of 3, the three
        /// starting villagers fill the village already.
        /// </summary>
        [Theory]
        [InlineData(12, new[] { 1, 2 })]
        [InlineData(3, new int[0])]
        public void ARaftBringsNewcomersWhenItsCountdownEndsAndTheVillageHasRoom(int maxVillagers, int[] newcomers)
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            // The cap is set on the shared GameConstants instance before the night runs.
            GameConstants.Instance.maxAliveVillagersCount = maxVillagers;
            // Thirty berries keep everyone fed, so the cap is the only limit on newcomers.
            Play.Bring("Berries", 30);
            // Rafts are counted before the night so that a new one can be told apart.
            int rafts = Rafts();
            // A distance of 1 makes the countdown end on this very night.
            LevelController.Instance.nextRaftDistance = 1;
            Play.EndTurn();
            Engine.PlayFrames(2);

            // The game starts with three villagers, so anyone beyond three is a newcomer.
            int count = village.Villagers.Count - 3;
            // When the row lists counts, the number of newcomers must be one of them.
            Assert.Equal(newcomers.Length > 0, newcomers.Contains(count));
            Assert.Equal(count, UIManager.Instance.journalWindow.newcomersPanel.GetComponentsInChildren<UI.Journal.NewcomerReportImage>().Length);
            // A raft is added to the map only on a night that brings newcomers.
            Assert.Equal(rafts + (count > 0 ? 1 : 0), Rafts());
            Assert.Equal(count, Alerts<NewcomersAlert>().Sum(a => a.report.villagers.Count));
            // The countdown starts again either way.
            Assert.InRange(LevelController.Instance.nextRaftDistance, 3, 5);
        }

        [Fact]
        public void StormsFellTreesAndDamageWhatTheirWindBeatsUntilItBlowsAway()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            Play.Bring("Berries", 10);
            Building.Building dwelling = Build("Dwelling");
            Building.Building warehouse = Build("Warehouse");
            // Trees are counted before each storm, so a drop in the count shows that trees were
            // felled.
            int trees = Trees();
            // Wind 2, then 5, against 3 for timber and thatch and 5 for timber and stone.
            GlobalControl.Instance.forceStorm = Content.Storm;
            // The shelter behind each wind blocker is worked out without a fault.
            Assert.DoesNotContain("WindManager", Setup.Log(Play.EndTurn));
            Assert.True(Trees() < trees);
            Assert.Contains("Strength: 2", Texts());
            Assert.Contains("Destroyed buildings: 0", Texts());
            Assert.Equal(new[] { 4, 5 }, new[] { dwelling.CurrentStructure, warehouse.CurrentStructure });

            // A stronger wind than 4 fells every plant it strikes, as 4 does.
            trees = Trees();
            // The tornado's wind of 5 beats the dwelling's resistance of 3 but not the warehouse's
            // 5.
            GlobalControl.Instance.forceStorm = Content.Tornado;
            Play.EndTurn();
            Assert.True(Trees() < trees);
            Assert.Equal(new[] { 2, 5 }, new[] { dwelling.CurrentStructure, warehouse.CurrentStructure });
            // A second tornado night brings the dwelling down from 2. forceStorm is cleared
            // afterwards so that it forces no later storm.
            Play.EndTurn();
            GlobalControl.Instance.forceStorm = null;
            Assert.Contains("Destroyed buildings: 1", Texts());
            // Each night's storm raises its alert, and the night the dwelling falls, one for it.
            Assert.Equal(new[] { 0, 1, 1 }, Alerts<StormAlert>().Select(a => a.report.damagedBuildingCount));
            Assert.Single(Alerts<DestroyedBuildingsAlert>().Single().report.destroyedBuildingIcons);
            // The fallen dwelling is gone both from the village's list of dwellings and from the
            // map.
            Assert.Empty(village.Dwellings);
            Assert.Empty(Play.Buildings("Dwelling"));
            Assert.Equal(5, warehouse.CurrentStructure);
        }

        [Fact]
        public void EachTipShowsOnlyWhileItsConditionHolds()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            // The raft tip holds from the first moment of a new game.
            Assert.True(Content.RaftNotRecycledTip.ConditionsMet());

            // Each array pairs two tips, and each building step turns off one of them.
            Assert.Equal(new[] { true, true }, new[] { Content.NoHouseTip.ConditionsMet(), Content.BuildingNotBuiltTip.ConditionsMet() });
            Build("Dwelling");
            Assert.Equal(new[] { false, true }, new[] { Content.NoHouseTip.ConditionsMet(), Content.BuildingNotBuiltTip.ConditionsMet() });
            Build("Warehouse");
            Assert.False(Content.BuildingNotBuiltTip.ConditionsMet());

            // With seeds and soil in stock, both planting tips hold until each item is used on the
            // map.
            Play.Bring("Wheat Seeds", 2);
            Play.Bring("Soil", 4);
            Assert.Equal(new[] { true, true }, new[] { Content.NoSeedPlantedTip.ConditionsMet(), Content.NoSoilAddedTip.ConditionsMet() });
            // Seeds go on a fertile cell and soil on a cell that is not fertile, each placed
            // through the plant tab.
            PlantOnFreeCell("Wheat Seeds", true);
            Assert.Equal(new[] { false, true }, new[] { Content.NoSeedPlantedTip.ConditionsMet(), Content.NoSoilAddedTip.ConditionsMet() });
            PlantOnFreeCell("Soil", false);
            Assert.False(Content.NoSoilAddedTip.ConditionsMet());

            Assert.True(Content.NoAxeTip.ConditionsMet());
            Play.Bring("Stone Pickaxe", 1);
            // A pickaxe does not count as an axe, so the axe tip still holds.
            Assert.True(Content.NoAxeTip.ConditionsMet());
            Play.Bring("Stone Axe", 1);
            Assert.False(Content.NoAxeTip.ConditionsMet());

            Assert.False(Content.LifeLowTip.ConditionsMet());
            Play.EndTurn();
            Play.EndTurn();
            // Two nights without food leave Ada's health low enough for the low-health tip, which
            // names her.
            Assert.True(Content.LifeLowTip.ConditionsMet());
            Assert.Equal("Ada is in poor health: feed them well and give them a roof.", Content.LifeLowTip.GetText());

            // Fed into the winter, four days a season, the wheel turning a day a night: winter's tip
            // on the fall's first day; the storm's tip the day before the fall's storm, and before
            // one more planned once that one has passed.
            Play.Bring("Berries", 100);
            Calendar calendar = village.levelMap.calendar;
            // The turn of the first planned storm; the loop runs until three turns after it.
            int first = LevelController.Instance.PlannedStormsTurn[0];
            while (calendar.turn < first + 3)
            {
                if (calendar.turn == first + 1)
                {
                    // On the day after the first storm, one more is planned at first + 3 and the
                    // rest of the plan is kept, so the storm tip must show again on first + 2.
                    LevelController.Instance.PlannedStormsTurn = new[] { first, first + 3 }.Concat(LevelController.Instance.PlannedStormsTurn.Skip(1)).ToArray();
                }
                // Four turns make a season, so the season is the turn divided by 4 in whole
                // numbers: turn 5 gives 1, the second season.
                Assert.Equal((Climate.Season)(calendar.turn / 4), calendar.Season);
                // The wheel goes back 22.5 degrees a turn, 360 / 16, one full circle over four
                // seasons of four days: turn 4 reads 270. The angle is compared to one decimal
                // place.
                Assert.Equal(360 - calendar.turn * 22.5f, TurnComponent.Instance.seasonWheelRotationTransform.localEulerAngles.z, 1);
                Assert.Equal(calendar.turn == 9, Content.WinterComingTip.ConditionsMet());
                Assert.Equal(calendar.turn == first - 1 || calendar.turn == first + 2, Content.StormComingTip.ConditionsMet());
                Play.EndTurn();
            }
        }

        [Fact]
        public void TheJournalShowsTheMostUrgentTipNeverTwiceInARowAndEachOnlyItsTimes()
        {
            Setup.Survival("1234");
            Play.Bring("Berries", 60);
            Tips.TipsManager manager = Scenes.Find<Tips.TipsManager>();
            List<Tips.AbstractTip> shown = new List<Tips.AbstractTip>();
            for (int i = 0; i < 8; i++)
            {
                Play.EndTurn();
                // The tip shown is read through the manager's index of the last shown tip and must
                // match the journal's text.
                shown.Add(manager.conditionalTips[manager.lastShownTipIndex]);
                Assert.Equal(shown[i].GetText(), UIManager.Instance.journalWindow.tipText.text);
            }
            // The house's tip every other day until its three times are used, the next priority's
            // between them.
            Assert.Equal(new[] { 0, 2, 4 }, Enumerable.Range(0, 8).Where(i => shown[i] == Content.NoHouseTip));
            // Days 1 and 3, between the dwelling tip's showings, show priority-2 tips.
            Assert.Equal(new[] { 2, 2 }, new[] { shown[1].priority, shown[3].priority });
            // The same tip is never shown on two days in a row.
            Assert.All(Enumerable.Range(1, 7), i => Assert.NotEqual(shown[i - 1], shown[i]));
            // Each tip that is shown appears at most its maxDisplayTimes over the eight days.
            Assert.All(shown, t => Assert.InRange(shown.Count(n => n == t), 1, t.maxDisplayTimes));
        }

        /// <summary>The journal's texts, as shown.</summary>
        private static string[] Texts() => UIManager.Instance.journalWindow.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        /// <summary>A finished building on the nearest free site, as god mode builds it at once.</summary>
        private static Building.Building Build(string name)
        {
            // God mode is on only for the placement, so the site is finished at once and the rest
            // of the test plays without it.
            GlobalControl.Instance.godMode = true;
            // Value is read straight from FindSite, so the map must have a free site for the
            // building.
            Building.Building building = Play.PlaceSite(name, Play.FindSite(name).Value);
            GlobalControl.Instance.godMode = false;
            return building;
        }

        /// <summary>The item planted from the plant tab on the first free cell that is (or is not) fertile.</summary>
        private static void PlantOnFreeCell(string item, bool fertile)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            // Cells are scanned row by row, skipping the border ring, for the first one that
            // matches the fertility asked for, has no water and has a top soil layer with nothing
            // at its centre. First throws if no cell matches.
            Vector2I cell = Enumerable.Range(1, map.size - 2).SelectMany(i => Enumerable.Range(1, map.size - 2).Select(j => new Vector2I(i, j)))
                .First(p => Map.Plant.PlantUtil.IsFertilizable(p, map) == fertile && MapUtility.GetWaterHeight(p, map) == 0
                    && MapUtility.GetTopSoilLayer(map, p) != null && MapUtility.GetEntityOccupyingCenter(map, p) == null);
            Play.OpenPlantTab();
            Play.SelectPlantRecipe(item);
            Play.PlantAt(cell);
        }

        /// <summary>
        /// Passing true includes inactive children, so alerts that are already hidden are counted
        /// as well.
        /// </summary>
        private static T[] Alerts<T>() => Scenes.Find<EventReportManager>().alertContainer.GetComponentsInChildren<T>(true);

        /// <summary>
        /// Any entity whose name ends in " Tree" counts as a tree; null entries are skipped.
        /// </summary>
        private static int Trees() => Village.Village.Instance.levelMap.GetEntities().Count(e => e != null && e.name.EndsWith(" Tree"));

        private static int Rafts() => Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<RecyclableRaft>().Length;
    }
}

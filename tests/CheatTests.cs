/*
 * Tests the cheat codes that take effect when typed, letter by letter, during a survival game on
 * seed "1234". The Type helper turns each character into a key press. Setup.Errors wraps the
 * typing so a test can assert that no errors were logged while a code ran. Each code's effect is
 * read back from the singletons it changes: global control flags, the village's villagers and
 * food, the wind manager, the level's planned storms and the campaign manager's scenario data.
 */
using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Save;
using Jalmeria.UI;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 16: the cheat codes typed in the level.</summary>
    public class CheatTests
    {
        [Fact]
        public void GodModeFillsTheVillagersAndBuildsAtOnceUntilTypedAgain()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            Assert.Empty(Setup.Errors(() => Type("immune")));

            // One code switches on both flags together.
            Assert.True(GlobalControl.Instance.godMode && GlobalControl.Instance.unlockAll);
            // Every villager is filled to the per-turn action-time maximum and to full health.
            Assert.All(village.Villagers, v => Assert.Equal((GameConstants.Instance.villagerMaxActionTimePerTurn, v.maxHealth), (v.actionTime, v.currentHealth)));
            // With god mode on, a placed site comes back already finished.
            Assert.False(Play.PlaceSite("Dwelling", Play.FindSite("Dwelling").Value).IsBeingBuilt());

            Type("immune");
            Assert.False(GlobalControl.Instance.godMode || GlobalControl.Instance.unlockAll);
            // Typing the code again turns both flags off and resets each villager's action time to
            // what it produces per turn.
            Assert.All(village.Villagers, v => Assert.Equal(v.turnProducedTime, v.actionTime));
        }

        [Fact]
        public void FoodAndVillagerCodesAddToTheVillage()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            int food = village.GetAvailableFoodQuantity();
            Assert.Empty(Setup.Errors(() =>
            {
                Type("feed");
                Type("family");
            }));

            // The food code adds exactly 100 to the available food.
            Assert.Equal(food + 100, village.GetAvailableFoodQuantity());
            // Unity appends "(Clone)" to instantiated copies, so it is stripped. The villager code
            // adds three more Ada copies after the original team.
            Assert.Equal(new[] { "Ada", "Bram", "Cleo", "Ada", "Ada", "Ada" }, village.Villagers.Select(v => v.name.Replace("(Clone)", "")));
        }

        [Fact]
        public void TheTornadoStrikesAtOnceAndTheStormAtNight()
        {
            Setup.Survival("1234");
            Building.Building dwelling = Play.FinishedBuilding("Dwelling");
            int structure = dwelling.CurrentStructure;

            // The tornado's wind 5 against the dwelling's resistance 3.
            Assert.Empty(Setup.Errors(() =>
            {
                Type("funnel");
                Engine.PlayFrames(20);
                // After 20 frames the wind is already blowing.
                Assert.True(Village.Village.Instance.windManager.Strength > 0f);
                Engine.PlayFrames(1000);
            }));
            // Worked example: the wind of 5 minus the resistance of 3 costs the dwelling 2
            // structure. Afterwards the wind drops to 0 and map interaction is allowed again.
            Assert.Equal(structure - 2, dwelling.CurrentStructure);
            Assert.Equal(0f, Village.Village.Instance.windManager.Strength);
            Assert.True(InteractionManager.Instance.MapInteractionPermitted);

            Type("windy");
            // The storm code sets the nearest planned storm's distance to 0, so ending the turn
            // brings it and opens the storm report.
            Assert.Equal(0, LevelController.Instance.PlannedStormsDistance[0]);
            Play.EndTurn();
            Assert.True(UIManager.Instance.journalWindow.stormReportPanel.gameObject.activeSelf);
        }

        [Fact]
        public void BuildingsTurnToRubble()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            Vector2I position = Play.FinishedBuilding("Dwelling").positionOnMap;
            Play.FinishedBuilding("Warehouse");

            Assert.Empty(Setup.Errors(() => Type("flatten")));
            // After the code, no building entity remains on the map and the dwelling list is
            // empty.
            Assert.Empty(village.levelMap.ListMapEntitiesWithComponent<Building.Building>());
            Assert.Empty(village.Dwellings);
            // Entries are null-checked before use. Rubble must stand where the dwelling stood.
            Assert.Contains(village.levelMap.GetEntities(), e => e != null && e.positionOnMap.Equals(position) && e.name.Contains("Rubble"));
        }

        [Fact]
        public void CampaignCodesClearAllHalfOrNoneOfTheScenariosInTheSave()
        {
            Setup.Survival("1234");
            CampaignManager campaign = CampaignManager.Instance;

            Type("winall");
            Assert.All(campaign.ScenarioDatas, d => Assert.True(d.cleared));
            Type("winfifty");
            // The half code clears the first 2 of the 5 scenarios.
            Assert.Equal(new[] { true, true, false, false, false }, campaign.ScenarioDatas.Select(d => d.cleared));
            Type("nullify");
            Assert.All(campaign.ScenarioDatas, d => Assert.False(d.cleared));
            Type("winfifty");
            // After the reset, the half code is read back from disk, which shows it writes the
            // campaign save.
            Assert.Equal(2, SaveController.LoadCampaignSaveData().scenarioDatas.Count(d => d.cleared));
        }

        [Fact]
        public void AWrongKeyOrAnotherCodeBreaksACodeBeingTyped()
        {
            Setup.Survival("1234");
            Village.Village village = Village.Village.Instance;
            int food = village.GetAvailableFoodQuantity();

            // The x breaks the sequence after "fe", so the letters "ed" never complete the food
            // code.
            Type("fexed");
            Assert.Equal(food, village.GetAvailableFoodQuantity());
            // "windy" shares its start with three codes, and ends "fe" being typed.
            Type("fewindy");
            // The "ed" typed after the storm code completes nothing, so the food is unchanged.
            Type("ed");
            Assert.Equal(food, village.GetAvailableFoodQuantity());
            // The storm code itself did fire on the way.
            Assert.Equal(0, LevelController.Instance.PlannedStormsDistance[0]);
        }

        /// <summary>The code typed on the keyboard, a key press (and its frames) per letter.</summary>
        private static void Type(string code)
        {
            foreach (char c in code)
            {
                // KeyCode letter members are named with a single capital letter, so the character
                // is uppercased before parsing. A character without such a member would make
                // Enum.Parse throw.
                Play.PressKey(Enum.Parse<KeyCode>(c.ToString().ToUpperInvariant()));
            }
        }

    }
}

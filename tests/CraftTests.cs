/*
 * Tests crafting through the craft tab of a survival game on seed "1234". A test picks a group and
 * recipe, or selects a recipe directly, optionally chooses materials per slot, then crafts. It
 * checks the tab's message text, the village stock and the selected villager's action time. The
 * Survival helper runs a change to the content's villager definitions between loading the title
 * and landing, so skills and traits set there apply to the team that lands. In these tests the
 * villager selected on landing is Ada.
 */
using System;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.UI;
using Jalmeria.UI.Build;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 6: crafting from the craft tab, and the requirements, time and tool strength of a craft.</summary>
    public class CraftTests
    {
        [Fact]
        public void TheCraftTabCraftsAnItemAndAToolSpendingMaterialsAndTheVillagersTime()
        {
            Setup.Survival("1234");
            Play.Bring("Reed Fiber", 2);
            Play.Bring("Oak Log", 1);
            Play.Bring("Granite Stone", 1);
            Villager ada = VillagerSelector.Instance.SelectedVillager;

            // Group 1 holds the rope and group 0 the axe.
            CraftTabContent tab = Play.OpenCraftTab();
            Play.ClickCraftGroup(Content.CraftRecipeLists[1]);
            Play.ClickCraftRecipe("Rope");
            Assert.Equal(Translation("CanCraftMessage"), tab.messageText.text);
            Play.Craft();
            // The rope uses both fibers brought.
            Assert.Equal(1, Play.Stock("Rope"));
            Assert.Equal(0, Play.Stock("Reed Fiber"));
            // The axe that follows costs Ada the 2 hours the time theory shows for an untrained
            // builder, taking her from 9 down to 7.
            Assert.Equal(9, ada.actionTime);

            Play.ClickCraftGroup(Content.CraftRecipeLists[0]);
            Play.ClickCraftRecipe("Stone Axe");
            Play.Craft();
            Assert.Equal(1, Play.Stock("Stone Axe"));
            // The oak log and granite stone fill the axe's two material slots and are both used
            // up.
            Assert.Equal(0, Play.Stock("Oak Log") + Play.Stock("Granite Stone"));
            Assert.Equal(7, ada.actionTime);
        }

        /// <summary>Each missing requirement refuses the craft with its message: nothing is spent and nothing made.</summary>
        [Theory]
        [InlineData("material", "Rope")]
        [InlineData("skill", "Stone Pickaxe")]
        [InlineData("time", "Stone Axe")]
        [InlineData("workshop", "Stone Hammer")]
        public void AMissingRequirementRefusesTheCraft(string missing, string product)
        {
            // Bram, a beginner crafter, unlocks the pickaxe; Ada, who crafts, is untrained.
            Survival(() => Skill("Bram", "Crafting", 1));
            // One fiber is too few for a rope, which used two in the first test.
            Play.Bring("Reed Fiber", 1);
            Play.Bring("Oak Log", 1);
            Play.Bring("Granite Stone", 1);
            Villager ada = VillagerSelector.Instance.SelectedVillager;
            if (missing == "time")
            {
                // One hour is less than the axe's cost, so only the time case fails on time.
                ada.actionTime = 1;
            }
            int time = ada.actionTime;

            CraftTabContent tab = Play.SelectCraftRecipe(product);
            Play.Craft();

            // The material message has a %itemName% placeholder, filled with the translated item
            // name of Reed Fiber.
            string expected = missing == "material" ? Translation("NotEnoughMaterialMessage").Replace("%itemName%",
                    LocalizationManager.Instance.GetTranslation("Reed Fiber", LocalizationManager.TranslationCateg.Item))
                : missing == "skill" ? Translation("NotSkilledEnoughMessage")
                : missing == "time" ? Translation("NotEnoughTimeMessage")
                : Translation("WorkshopRequiredMessage");
            Assert.Equal(expected, tab.messageText.text);
            Assert.Equal(time, ada.actionTime);
            Assert.Equal(0, Play.Stock(product));
            // A refused craft leaves all three stocks at the 1 brought.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { Play.Stock("Reed Fiber"), Play.Stock("Oak Log"), Play.Stock("Granite Stone") });
        }

        /// <summary>A recipe stays locked until a villager has its skill level and its workshop stands: the tab shows what unlocks it.</summary>
        [Fact]
        public void ALockedRecipeShowsTheSkillOrWorkshopThatUnlocksIt()
        {
            Setup.Survival("1234");
            // With no recipe chosen yet, a change of language leaves the tab as it is.
            Play.OpenCraftTab();
            // The F10 press must log no errors.
            Assert.Empty(Setup.Errors(() => Play.PressKey(UnityEngine.KeyCode.F10)));
            CraftTabContent tab = Play.SelectCraftRecipe("Stone Pickaxe");
            Assert.True(tab.unlockRequirementsSection.activeSelf);
            Assert.False(tab.selectedRecipePanel.activeSelf);
            // Single asserts exactly one skill icon; the pickaxe is locked by skill alone.
            SkillIcon skill = tab.unlockRequirementsContainer.GetComponentsInChildren<SkillIcon>().Single();
            Assert.Equal(Content.Skills["Crafting"].icon, skill.icon.sprite);
            Assert.Empty(tab.unlockRequirementsContainer.GetComponentsInChildren<BuildingIcon>());

            tab = Play.SelectCraftRecipe("Stone Hammer");
            Assert.True(tab.unlockRequirementsSection.activeSelf);
            // The hammer is locked only by the workshop.
            Assert.Same(Content.Buildings["Workshop"], tab.unlockRequirementsContainer.GetComponentsInChildren<BuildingIcon>().Single().building);
            Assert.Empty(tab.unlockRequirementsContainer.GetComponentsInChildren<SkillIcon>());

            tab = Play.SelectCraftRecipe("Stone Axe");
            // An unlocked recipe hides the requirements and shows the recipe panel.
            Assert.False(tab.unlockRequirementsSection.activeSelf);
            Assert.True(tab.selectedRecipePanel.activeSelf);
        }

        /// <summary>Once a workshop stands its recipe is unlocked and the tool lands beside it; without it again the craft is refused.</summary>
        [Fact]
        public void AWorkshopRecipeIsCraftedBesideTheWorkshopAndRefusedOnceItIsGone()
        {
            Setup.Survival("1234");
            // Six logs and six stones are enough for the workshop site.
            Play.Bring("Oak Log", 6);
            Play.Bring("Granite Stone", 6);
            Building.Building workshop = Play.PlaceSite("Workshop", Play.FindSite("Workshop").Value);
            Assert.NotNull(workshop);
            // One session of Ada's work finishes the workshop.
            Play.WorkOnSite(workshop, "Ada");
            Assert.False(workshop.IsBeingBuilt());

            Play.SelectVillager("Bram");
            CraftTabContent tab = Play.SelectCraftRecipe("Stone Hammer");
            Assert.False(tab.unlockRequirementsSection.activeSelf);
            Play.Craft();
            Map.ItemOnMap hammer = Village.Village.Instance.GetItemInstances().OfType<Map.ItemOnMap>().Single(i => i.item == Content.Items["Stone Hammer"]);
            // The hammer lies on the map rather than in a store. A squared distance of at most 2
            // puts it within one diagonal step of the workshop's southern cell.
            Assert.True(hammer.GetComponent<Map.MapEntity>().positionOnMap.DistanceSquare(Map.MapUtility.GetSouthernPosition(workshop)) <= 2);

            Play.RecycleOrRepair(workshop, "Cleo", false);
            Play.SelectVillager("Bram");
            int time = VillagerSelector.Instance.SelectedVillager.actionTime;
            tab = Play.SelectCraftRecipe("Stone Hammer");
            Play.Craft();
            Assert.Equal(Translation("WorkshopRequiredMessage"), tab.messageText.text);
            Assert.Equal(time, VillagerSelector.Instance.SelectedVillager.actionTime);
            // The stock still holds only the first hammer.
            Assert.Equal(1, Play.Stock("Stone Hammer"));
        }

        /// <summary>
        /// A tool's strength is the sum of its materials' bars (handle: the wood's solidity, head:
        /// one more than the stone's), and its uses that strength times the multiplier.
        /// </summary>
        [Theory]
        [InlineData("Oak Log", "Granite Stone", 5)]
        [InlineData("Pine Log", "Shale Stone", 3)]
        [InlineData("Pine Log", "Granite Stone", 4)]
        public void ACraftedToolsUsesComeFromTheMaterialsChosen(string wood, string stone, int strength)
        {
            Setup.Survival("1234");
            foreach (string item in new[] { "Oak Log", "Pine Log", "Granite Stone", "Shale Stone" })
            {
                Play.Bring(item, 1);
            }
            // All four materials are in stock, so the selection in each slot decides which ones
            // are used.
            CraftTabContent tab = Play.SelectCraftRecipe("Stone Axe");
            Play.SelectCraftMaterial(0, wood);
            Play.SelectCraftMaterial(1, stone);
            // Worked example: pine with granite (4) versus pine with shale (3) shows granite adds
            // one more than shale, and oak with granite (5) versus pine with granite shows oak
            // adds one more than pine.
            Assert.Equal(strength, tab.toolStrengthBar.Amount);
            Play.Craft();

            ToolInstance axe = Village.Village.Instance.GetItemInstances().Single(i => i.item == Content.Items["Stone Axe"]).GetComponent<ToolInstance>();
            Assert.Equal(strength * Content.ToolStrengthMultiplier, axe.maxUses);
            Assert.Equal(axe.maxUses, axe.remainingUses);
            // Only the two chosen materials are consumed.
            Assert.Equal(0, Play.Stock(wood) + Play.Stock(stone));
        }

        /// <summary>The hours a craft takes: fewer with skill, one more for the stupid, one fewer for a craftsman but never under one.</summary>
        [Theory]
        [InlineData(Villager.Trait.Builder, 0, 2)]
        [InlineData(Villager.Trait.Stupid, 0, 3)]
        [InlineData(Villager.Trait.Craftsman, 0, 1)]
        [InlineData(Villager.Trait.Builder, 5, 1)]
        [InlineData(Villager.Trait.Craftsman, 5, 1)]
        public void TheTimeTakenFollowsTheCraftersSkillAndTraits(Villager.Trait trait, int crafting, int hours)
        {
            Survival(() =>
            {
                Skill("Ada", "Crafting", crafting);
                // Index 0 is the definition the Skill helper finds as Ada, and its whole trait
                // list is replaced by the single trait.
                Content.Villagers[0].traits = new[] { trait };
            });
            Play.Bring("Oak Log", 1);
            Play.Bring("Granite Stone", 1);
            Villager ada = VillagerSelector.Instance.SelectedVillager;
            int time = ada.actionTime;

            Play.SelectCraftRecipe("Stone Axe");
            Play.Craft();
            Assert.Equal(1, Play.Stock("Stone Axe"));
            // The hours spent are the drop in action time across one craft.
            Assert.Equal(hours, time - ada.actionTime);
        }

        /// <summary>A survival game whose team is changed before it lands.</summary>
        private static void Survival(Action team)
        {
            Setup.Title();
            // The change runs after the title has loaded and before the game is created, so the
            // landed team picks it up.
            team();
            Play.NewSurvivalGame("1234");
        }

        private static void Skill(string villager, string skill, float progress)
        {
            // First throws if no villager or skill has that name. The progress value set here is
            // the skill level the tests rely on.
            Content.Villagers.First(v => v.name == villager).knownSkills.First(k => k.skill.name == skill).progress = progress;
        }

        private static string Translation(string key)
        {
            return LocalizationManager.Instance.GetTranslation(key);
        }
    }
}

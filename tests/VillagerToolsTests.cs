using System;
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.Alert;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 11: villagers' tools, time and skills.</summary>
    public class VillagerToolsTests
    {
        [Fact]
        public void AVillagerEquipsACraftedToolFromTheToolListAndAnotherTakesIt()
        {
            Setup.Survival("1234");
            ItemInstance axe = CraftAxe();
            List<ItemInstance> changes = new List<ItemInstance>();
            Village.Village.Instance.onEquippedToolChanged += changes.Add;
            Villager ada = VillagerSelector.Instance.SelectedVillager;

            Play.EquipFromToolList(axe);
            Assert.Same(axe, ada.EquippedTool);
            Assert.Same(axe, VillagerSelector.Instance.selectedVillagerPanel.toolItemFrame.ItemInstance);
            Assert.Equal(0, Play.Stock("Stone Axe"));
            Assert.False(Content.ToolList.gameObject.activeSelf);

            Villager bram = Play.SelectVillager("Bram");
            ToolListItem entry = Play.OpenToolList().list.GetComponentsInChildren<ToolListItem>().Single();
            Assert.Equal(LocalizationManager.Instance.GetTranslation("EquippedByText").Replace("%name%", "Ada"), entry.equippedByText.text);
            Play.EquipFromToolList(axe);
            Assert.Same(axe, bram.EquippedTool);
            Assert.Null(ada.EquippedTool);
            Assert.Contains(axe, changes);
        }

        [Fact]
        public void ASkillRisesWithUseAndTheAlertAndWindowsShowIt()
        {
            Survival(() => Skill("Ada", 0.96f));
            Villager ada = VillagerSelector.Instance.SelectedVillager;
            Play.Bring("Reed Fiber", 2);
            Play.SelectCraftRecipe("Rope");
            Assert.Empty(Setup.Errors(Play.Craft));

            Assert.Equal(1.01f, ada.GetProgress(Content.Skills["Crafting"]), 4);
            SkillUpAlert alert = Scenes.Find<EventReportManager>().alertContainer.GetComponentsInChildren<SkillUpAlert>(true).Single();
            Assert.Same(ada, alert.report.villager);
            Assert.Equal("Ada", alert.villagerNameText.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(LocalizationManager.Instance.GetTranslation("ReachedLevel").Replace("%level%", LocalizationManager.Instance.GetTranslation("SkillLevel1")), alert.reachedLevelText.text);
            // A beginner crafter unlocks the pickaxe, and an alert says so.
            Assert.True(Village.Village.Instance.unlocksManager.IsUnlocked(Content.CraftRecipes["Stone Pickaxe"]));
            NewCraftRecipesAlert unlocked = Scenes.Find<EventReportManager>().alertContainer.GetComponentsInChildren<NewCraftRecipesAlert>(true).Single();
            Assert.Equal(new[] { Content.CraftRecipes["Stone Pickaxe"] }, unlocked.report.newRecipes);
            // Hovered, an alert shows in the default material.
            Assert.Empty(Setup.Errors(() => alert.OnPointerEnter(null)));
            Assert.Same(UIManager.Instance.defaultSpriteMaterial, alert.GetComponent<UnityEngine.UI.Image>().material);

            SkillsWindow skills = UIManager.Instance.skillsWindow;
            skills.OpenWindow();
            Engine.PlayFrame();
            skills.subTabItems[Array.IndexOf(Database.Instance.skills, Content.Skills["Crafting"])].button.onClick.Invoke();
            Assert.Equal("1", skills.dataLinesContainer.GetComponentsInChildren<SkillDataLine>()[0].villagerCountText.text);

            VillagerSelector.Instance.OpenCharacterWindow();
            Engine.PlayFrame();
            SkillIcon crafting = UIManager.Instance.characterWindow.characterDetails.skillIcons[Array.IndexOf(Database.Instance.skills, Content.Skills["Crafting"])];
            Assert.EndsWith(LocalizationManager.Instance.GetTranslation("SkillLevel1"), crafting.toolTipLevelText.text);
        }

        /// <summary>
        /// Hours of use over the hours a level takes, divided by the levels above the task's; an
        /// autodidact counts twice the hours, a teacher in the village one and a half. The level
        /// rises, with its alert, only when the whole part of the progress grows.
        /// </summary>
        [Theory]
        [InlineData(Villager.Trait.Builder, Villager.Trait.Cook, 0.94f, 0.99f)]
        [InlineData(Villager.Trait.Builder, Villager.Trait.Cook, 0.96f, 1.01f)]
        [InlineData(Villager.Trait.Builder, Villager.Trait.Cook, 1.96f, 1.985f)]
        [InlineData(Villager.Trait.Autodidact, Villager.Trait.Cook, 0.94f, 1.04f)]
        [InlineData(Villager.Trait.Builder, Villager.Trait.Teacher, 0.94f, 1.015f)]
        public void ASkillGrowsWithTheHoursSpentAndLevelsUpPastAWholeLevel(Villager.Trait adaTrait, Villager.Trait bramTrait, float before, float after)
        {
            Survival(() =>
            {
                Skill("Ada", before);
                Content.Villagers[0].traits = new[] { adaTrait };
                Content.Villagers[1].traits = new[] { bramTrait };
            });
            Play.Bring("Reed Fiber", 2);
            Play.SelectCraftRecipe("Rope");
            Play.Craft();

            Assert.Equal(after, VillagerSelector.Instance.SelectedVillager.GetProgress(Content.Skills["Crafting"]), 4);
            int alerts = Scenes.Find<EventReportManager>().alertContainer.GetComponentsInChildren<SkillUpAlert>(true).Length;
            Assert.Equal((int)after > (int)before ? 1 : 0, alerts);
        }

        /// <summary>
        /// Trees are cut with an axe only: without one the harvest is refused; with one it takes
        /// the axe's share of the time and wears it by a use (two for the clumsy), and a worn-out
        /// axe breaks and leaves the villager's hands empty.
        /// </summary>
        [Theory]
        [InlineData(Villager.Trait.Builder, 1)]
        [InlineData(Villager.Trait.Clumsy, 2)]
        public void AnAxeIsNeededToCutATreeAndWearsWithUse(Villager.Trait trait, int wear)
        {
            Survival(() => Content.Villagers[0].traits = new[] { trait });
            Villager ada = VillagerSelector.Instance.SelectedVillager;
            MapEntity tree = Play.FindOnMap("Oak Tree");
            Play.HarvestFromPanel(tree.positionOnMap);
            Assert.False(tree.MarkedForDestroy);
            Assert.Equal(0, Play.Stock("Oak Log"));

            ToolInstance axe = CraftAxe().GetComponent<ToolInstance>();
            Play.EquipFromToolList(axe.GetComponent<ItemInstance>());
            int time = ada.actionTime;
            int uses = axe.remainingUses;
            Play.HarvestFromPanel(tree.positionOnMap);
            Assert.Equal(3, Play.Stock("Oak Log"));
            Assert.Equal(2, time - ada.actionTime);
            Assert.Equal(uses - wear, axe.remainingUses);

            axe.remainingUses = wear;
            Play.HarvestFromPanel(Play.FindOnMap("Oak Tree").positionOnMap);
            Assert.Null(ada.EquippedTool);
            Assert.Null(VillagerSelector.Instance.selectedVillagerPanel.toolItemFrame.ItemInstance);
        }

        /// <summary>Ada crafts a stone axe from an oak log and a granite stone: the axe, as it lies in the stock.</summary>
        private static ItemInstance CraftAxe()
        {
            Play.Bring("Oak Log", 1);
            Play.Bring("Granite Stone", 1);
            Play.SelectCraftRecipe("Stone Axe");
            Play.Craft();
            return Village.Village.Instance.GetItemInstances().Single(i => i.item == Content.Items["Stone Axe"]);
        }

        /// <summary>A survival game whose team is changed before it lands.</summary>
        private static void Survival(Action team)
        {
            Setup.Title();
            team();
            Play.NewSurvivalGame("1234");
        }

        private static void Skill(string villager, float crafting)
        {
            Content.Villagers.First(v => v.name == villager).knownSkills.First(k => k.skill.name == "Crafting").progress = crafting;
        }
    }
}

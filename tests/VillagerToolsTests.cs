using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Item.Tool;
using Jalmeria.UI;
using Jalmeria.UI.Alert;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using Jalmeria.Village.Manager;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class VillagerToolsTests
    {
        private readonly ITestOutputHelper output;
        public VillagerToolsTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            var err = new StringWriter();
            var old = Console.Error;
            Console.SetError(err);
            try
            {
                Setup.Survival("1234");
                Play.GiveItems("Oak Log", 3);
                Play.GiveItems("Granite Stone", 3);
                var ada = VillagerSelector.Instance.SelectedVillager;
                ada.knownSkills.First(k => k.skill.name == "Crafting").progress = 0.95f;
                Play.SelectCraftRecipe("Stone Axe");
                Play.Craft();
                output.WriteLine("progress " + ada.GetProgress(Content.Skills["Crafting"]));
                var erm = Scenes.Find<EventReportManager>();
                output.WriteLine("alerts " + erm.alertContainer.GetComponentsInChildren<SkillUpAlert>(true).Length);
                foreach (var a in erm.alertContainer.GetComponentsInChildren<SkillUpAlert>(true)) output.WriteLine(a.reachedLevelText.text + " " + a.skillNameText.Key);
                var axe = Village.Village.Instance.GetItemInstances().First(i => i.item.name == "Stone Axe");
                output.WriteLine("uses " + axe.GetComponent<ToolInstance>().maxUses);
                Play.EquipFromToolList(axe);
                output.WriteLine("equipped " + ada.EquippedTool + " stock axes " + Play.Stock("Stone Axe"));
                UIManager.Instance.skillsWindow.gameObject.SetActive(true);
                Engine.PlayFrames(2);
                foreach (var l in UIManager.Instance.skillsWindow.dataLinesContainer.GetComponentsInChildren<SkillDataLine>()) output.WriteLine("line " + l.levelText.Key + " " + l.villagerCountText.text);
                VillagerSelector.Instance.OpenCharacterWindow();
                Engine.PlayFrames(2);
                var cd = UIManager.Instance.characterWindow.characterDetails;
                foreach (var si in cd.skillIcons) output.WriteLine("icon " + si.toolTipNameText?.text + " " + si.toolTipLevelText?.text);
                Play.SelectVillager("Bram");
                Play.EquipFromToolList(axe);
                output.WriteLine("ada " + ada.EquippedTool + " bram " + VillagerSelector.Instance.SelectedVillager.EquippedTool);
            }
            finally { Console.SetError(old); output.WriteLine(err.ToString()); }
        }
    }
}

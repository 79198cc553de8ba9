using System;
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Example;
using Jalmeria.UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class HousingTests
    {
        private readonly ITestOutputHelper output;
        public HousingTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            var err = new System.IO.StringWriter();
            Console.SetError(err);
            Setup.Survival();
            Building.Building b = Play.FinishedBuilding("Dwelling");
            output.WriteLine("built " + (b == null ? "null" : b.IsBeingBuilt().ToString()));
            Dwelling d = b.GetComponent<Dwelling>();
            output.WriteLine("dwellings " + Village.Village.Instance.Dwellings.Count + " ui " + (d.dwellingUIOnMap != null));
            var tab = Play.OpenHouseTab();
            output.WriteLine("homeless: " + string.Join(",", Play.HomelessList()) + " tabactive " + tab.gameObject.activeInHierarchy + " ui active " + d.dwellingUIOnMap.gameObject.activeSelf);
            output.WriteLine("list children " + tab.homelessVillagersList.transform.childCount + " " + string.Join(",", tab.homelessVillagersList.GetComponentsInChildren<Component>(true).Select(c => c.GetType().Name + ":" + c.gameObject.activeSelf)) + " hv " + Village.Village.Instance.HomelessVillagers.Count);
            output.WriteLine("ERR " + err + " prefab " + tab.homelessVillagerListItemPrefab.gameObject.activeSelf + " " + tab.homelessVillagerListItemPrefab.transform.parent?.name);
            tab.UpdateHomelessVillagersList();
            output.WriteLine("direct " + string.Join(",", tab.homelessVillagersList.GetComponentsInChildren<Jalmeria.UI.VillagerUI.HomelessVillagerListItem>(true).Select(i => i.gameObject.activeSelf + "/" + i.isActiveAndEnabled)));
            var copy = UnityEngine.Object.Instantiate(tab.homelessVillagerListItemPrefab);
            output.WriteLine("copy " + copy.gameObject.activeSelf);
            var copy2 = UnityEngine.Object.Instantiate(tab.homelessVillagerListItemPrefab, tab.homelessVillagersList.transform, false);
            output.WriteLine("copy2 " + copy2.gameObject.activeSelf);
            copy2.SetVillager(Village.Village.Instance.Villagers[0]);
            output.WriteLine("copy2 " + copy2.gameObject.activeSelf + err);
            output.WriteLine("drag " + Play.DragHomelessToPlace("Bram", d, 1));
            output.WriteLine("villagers " + string.Join(",", d.villagers.Select(v => v == null ? "-" : v.name)));
            output.WriteLine("homeless: " + string.Join(",", Play.HomelessList()) + " preview " + UIManager.Instance.housingPreview.housedVillagerCountText.text + "/" + UIManager.Instance.housingPreview.totalVillagerCountText.text);
            Play.ShowDwelling(b);
            output.WriteLine("slots " + string.Join(",", Play.SlotVillagers()));
            output.WriteLine("choose " + Play.ChooseForSlot(0, "Ada"));
            output.WriteLine("slots " + string.Join(",", Play.SlotVillagers()) + " " + string.Join(",", d.villagers.Select(v => v == null ? "-" : v.name)));
            Play.DragFromSlot(0, null);
            output.WriteLine("slots " + string.Join(",", Play.SlotVillagers()) + " " + string.Join(",", d.villagers.Select(v => v == null ? "-" : v.name)) + " preview " + UIManager.Instance.housingPreview.housedVillagerCountText.text);
            Play.DragButtonToSlot("Cleo", 0);
            output.WriteLine("slots " + string.Join(",", Play.SlotVillagers()) + " " + string.Join(",", d.villagers.Select(v => v == null ? "-" : v.name)) + " preview " + UIManager.Instance.housingPreview.housedVillagerCountText.text);
            Play.DragFromSlot(0, 1);
            output.WriteLine("slots " + string.Join(",", Play.SlotVillagers()) + " " + string.Join(",", d.villagers.Select(v => v == null ? "-" : v.name)) + " title " + UIManager.Instance.dwellingDetails.titleText.text);
            output.WriteLine(err.ToString());
        }
    }
}

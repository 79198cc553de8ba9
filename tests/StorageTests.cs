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
    public class StorageTests
    {
        private readonly ITestOutputHelper output;
        public StorageTests(ITestOutputHelper output) { this.output = output; }

        private string S((string item, int q)[] l) => string.Join(",", l.Select(x => x.item + ":" + x.q));

        [Fact]
        public void Scratch()
        {
            var err = new System.IO.StringWriter();
            Console.SetError(err);
            Setup.Survival();
            output.WriteLine("stock start " + string.Join(",", Village.Village.Instance.GetItemInstances().Select(i => i.item.name + ":" + i.quantity + (i.inWarehouse ? "W" : ""))));
            var fp = UIManager.Instance.foodStockPreview;
            output.WriteLine("food " + fp.currentStockText.text + "/" + fp.turnConsumptionText.text + " " + Village.Village.Instance.GetAvailableFoodQuantity());
            var win = Play.OpenStorageWindow();
            output.WriteLine("win " + win.gameObject.activeSelf + " " + S(Play.StorageList()));
            Play.Bring("Berries", 5);
            output.WriteLine("food " + fp.currentStockText.text + "/" + fp.turnConsumptionText.text + " " + Village.Village.Instance.GetAvailableFoodQuantity());
            Building.Building b = Play.FinishedBuilding("Warehouse");
            Warehouse wh = b.GetComponent<Warehouse>();
            Engine.PlayFrames(300);
            output.WriteLine("slots " + S(Play.Slots(wh)));
            Play.Bring("Berries", 5);
            Play.Bring("Oak Log", 3);
            output.WriteLine("slots " + S(Play.Slots(wh)));
            output.WriteLine("stock " + string.Join(",", Village.Village.Instance.GetItemInstances().Select(i => i.item.name + ":" + i.quantity + (i.inWarehouse ? "W" : ""))));
            win = Play.ClickStoreGroup(Content.Items["Berries"].group);
            output.WriteLine("win " + win.gameObject.activeSelf + " " + S(Play.StorageList()) + " title " + win.itemGroupTitleText.Key);
            win = Play.ClickStoreGroup(null);
            output.WriteLine("win all " + S(Play.StorageList()));
            win = Play.ClickStoreGroup(Content.Items["Stone Axe"].group);
            output.WriteLine("win tools " + S(Play.StorageList()));
            output.WriteLine("food " + fp.currentStockText.text + "/" + fp.turnConsumptionText.text + " " + fp.toolTipText.text);
            win.StockpileShortcutClicked();
            Engine.PlayFrames(2);
            var bt = Scenes.Find<Jalmeria.UI.Tab.Content.BuildTabContent>();
            output.WriteLine("shortcut " + (Scenes.Find<Jalmeria.UI.Tab.TabSelector>().SelectedTabItem == Content.BuildTabItem) + " " + bt.buildingListContainer.GetComponentsInChildren<Jalmeria.UI.Build.BuildingButton>().Select(x=>x.building.name).FirstOrDefault() + " win " + win.gameObject.activeSelf);
            Play.PressKey(KeyCode.S);
            output.WriteLine("win after S " + win.gameObject.activeSelf);
            output.WriteLine(err.ToString());
        }
    }
}

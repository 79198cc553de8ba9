using System;
using System.IO;
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Example;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.MapUI;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 9: villagers housed in dwelling slots and taken out, from the house tab, the map and the dwelling's details.</summary>
    public class HousingTests
    {
        [Fact]
        public void AHomelessVillagerIsHousedFromTheHouseTabThenChosenAndDraggedOutOfTheSlots()
        {
            Setup.Survival();
            StringWriter errors = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(errors);
            try
            {
                Building.Building building = Play.FinishedBuilding("Dwelling");
                Dwelling dwelling = building.GetComponent<Dwelling>();
                HousingPreview preview = UIManager.Instance.housingPreview;

                // The tab lists the homeless and shows the dwelling's places on the map.
                Play.OpenHouseTab();
                Assert.Equal(new[] { "Ada", "Bram", "Cleo" }, Play.HomelessList());
                Assert.True(dwelling.dwellingUIOnMap.gameObject.activeSelf);
                Assert.True(Play.DragHomelessToPlace("Bram", dwelling, 1));
                Assert.Equal(new[] { null, "Bram" }, Residents(dwelling));
                Assert.Equal(new[] { "Ada", "Cleo" }, Play.HomelessList());
                Assert.Equal("1 / 3", preview.housedVillagerCountText.text + " / " + preview.totalVillagerCountText.text);
                Assert.Equal(preview.colorKO, preview.housedVillagerCountText.color);

                // The dwelling's details: a click on the empty slot, then Ada in the list.
                Play.ShowDwelling(building);
                Assert.Equal(new[] { null, "Bram" }, Play.SlotVillagers());
                Assert.True(Play.ChooseForSlot(0, "Ada"));
                Assert.Equal(new[] { "Ada", "Bram" }, Residents(dwelling));
                Assert.Equal(new[] { "Ada", "Bram" }, Play.SlotVillagers());
                Assert.Equal("Residents: 2 / 2", UIManager.Instance.dwellingDetails.titleText.text);
                Assert.Equal("Housed villagers: 2 / 3", preview.toolTipText.text);

                // Ada dragged out of her slot and dropped away from every slot.
                Play.DragFromSlot(0, null);
                Assert.Equal(new[] { null, "Bram" }, Residents(dwelling));
                Assert.Equal(new[] { null, "Bram" }, Play.SlotVillagers());
                Assert.Equal("Residents: 1 / 2", UIManager.Instance.dwellingDetails.titleText.text);
                Assert.Equal("1", preview.housedVillagerCountText.text);
                Play.OpenHouseTab();
                Assert.Equal(new[] { "Ada", "Cleo" }, Play.HomelessList());
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Equal("", errors.ToString());
        }

        [Fact]
        public void ADwellingHoldsAsManyAsItsSlotsAndAVillagerLivesInOneSlotAtOnce()
        {
            Setup.Survival();
            Building.Building first = Play.FinishedBuilding("Dwelling");
            Building.Building second = Play.FinishedBuilding("Dwelling");
            Dwelling dwelling = first.GetComponent<Dwelling>(), other = second.GetComponent<Dwelling>();

            // Two places of the map UI's four show; the details have two slots.
            Play.OpenHouseTab();
            Assert.Equal(new[] { true, true, false, false }, dwelling.dwellingUIOnMap.GetComponentsInChildren<DwellingVillagerSlot>(true).Select(s => s.gameObject.activeSelf));
            Play.ShowDwelling(first);
            Assert.Equal(2, Play.SlotVillagers().Length);

            // Chosen for a slot, a villager housed elsewhere swaps with the slot's villager.
            Play.ChooseForSlot(0, "Ada");
            Play.ChooseForSlot(1, "Bram");
            Play.ChooseForSlot(1, "Ada");
            Assert.Equal(new[] { "Bram", "Ada" }, Residents(dwelling));
            Assert.Equal(new[] { "Bram", "Ada" }, Play.SlotVillagers());

            // A villager's button dropped on a slot takes it: the one there is homeless again.
            Play.DragButtonToSlot("Cleo", 0);
            Assert.Equal(new[] { "Cleo", "Ada" }, Residents(dwelling));
            Assert.Equal(new[] { "Bram" }, Village.Village.Instance.HomelessVillagers.Select(Name));

            // Dropped on another slot, the slot's villager swaps places with the one there.
            Play.DragFromSlot(0, 1);
            Assert.Equal(new[] { "Ada", "Cleo" }, Residents(dwelling));
            Assert.Equal(new[] { "Ada", "Cleo" }, Play.SlotVillagers());

            // A housed villager's button dropped on a slot: his old slot empties, here and on screen.
            Play.DragButtonToSlot("Cleo", 0);
            Assert.Equal(new[] { "Cleo", null }, Residents(dwelling));
            Assert.Equal(new[] { "Cleo", null }, Play.SlotVillagers());
            Play.ShowDwelling(second);
            Play.DragButtonToSlot("Cleo", 1);
            Assert.Equal(new string[] { null, null }, Residents(dwelling));
            Assert.Equal(new[] { null, "Cleo" }, Residents(other));

            // Dropped two buttons' widths along the villager bar, a button moves there.
            Play.DragButtonAlongBar("Ada", 2);
            Assert.Equal(new[] { "Bram", "Ada", "Cleo" }, Village.Village.Instance.Villagers.Select(Name));
        }

        [Theory]
        [InlineData(1, "HomelessAndFreeDwellingMessage")]
        [InlineData(2, "UsableTimeWarningMessage")]
        public void EndingTheTurnWarnsOfHomelessVillagersOnlyWhileADwellingHasRoom(int housed, string message)
        {
            Setup.Survival();
            Building.Building building = Play.FinishedBuilding("Dwelling");
            Play.ShowDwelling(building);
            foreach (string villager in new[] { "Ada", "Bram" }.Take(housed))
            {
                Play.ChooseForSlot(Array.IndexOf(Play.SlotVillagers(), null), villager);
            }

            Scenes.Find<EndTurnButton>().TryEndTurn();
            ConfirmDialog dialog = DialogManager.Instance.confirmDialog;
            Assert.True(dialog.gameObject.activeSelf);
            Assert.Equal(message, dialog.messageText.Key);
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(2, true)]
        public void OnlyAComfortableDwellingGivesAGoodSleep(int comfort, bool goodSleep)
        {
            Setup.Survival();
            Play.Bring("Berries", 10);
            Building.Building building = Play.FinishedBuilding("Dwelling");
            building.GetComponent<Dwelling>().comfort = comfort;
            Play.ShowDwelling(building);
            Play.ChooseForSlot(0, "Ada");
            Play.EndTurn();

            Village.Villager ada = Village.Village.Instance.Villagers[0];
            Assert.Equal(goodSleep, ada.modifiers.Contains(Content.Modifiers["goodSleepModifier"]));
            Assert.DoesNotContain(Content.Modifiers["outdoorSleepingModifier"], ada.modifiers);
            Assert.Contains(Content.Modifiers["outdoorSleepingModifier"], Village.Village.Instance.Villagers[1].modifiers);
        }

        private static string[] Residents(Dwelling dwelling)
        {
            return dwelling.villagers.Select(v => v == null ? null : Name(v)).ToArray();
        }

        private static string Name(Village.Villager villager)
        {
            return villager.name.Replace("(Clone)", "");
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.UI;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 4, select and inspect: a click on the map opens the details panel of what lies there.</summary>
    public class SelectionTests
    {
        [Fact]
        public void AClickOnADwellingShowsItsDetailsAndARightClickOnBareGroundClosesThem()
        {
            Setup.Survival("1234");
            Building.Building dwelling = Play.FinishedBuilding("Dwelling");

            string errors = Errors(() => Assert.IsType<BuildingDetails>(Play.Inspect(MapUtility.GetCenterPosition(dwelling))));

            Assert.Equal("", errors);
            BuildingDetails details = Scenes.Find<BuildingDetails>();
            Assert.True(details.gameObject.activeSelf);
            Assert.Equal("MapEntity_Dwelling", details.firstPanel.buildingNameText.Key);
            Assert.Equal("MapEntityDesc_Dwelling", details.firstPanel.buildingDescriptionText.Key);
            Assert.Equal(new[] { details.dwellingDetails.gameObject }, SecondPanels(details));
            Assert.Equal("Residents: 0 / 2", details.dwellingDetails.titleText.text);

            Assert.Null(Play.Inspect(Play.FreeCell(), PointerEventData.InputButton.Right));
            Assert.False(details.gameObject.activeSelf);
        }

        /// <summary>The building details' second panels that show.</summary>
        private static GameObject[] SecondPanels(BuildingDetails details)
        {
            GameObject[] panels =
            {
                details.dwellingDetails.gameObject, details.warehouseDetails.gameObject, details.workshopDetails.gameObject,
                details.farmingBuildingDetails.gameObject, details.buildingSiteDetails.gameObject,
            };
            return panels.Where(p => p.activeSelf).ToArray();
        }

        /// <summary>What the game logs to the error stream while the action runs.</summary>
        private static string Errors(Action action)
        {
            TextWriter previous = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(previous);
            }
            return errors.ToString();
        }
    }
}

/*
 * Checks what a click or an inspect on the map opens: building details with their single second
 * panel, a sown seed's details, a plant's list of next stages, a special action entity's button,
 * and how details are swapped or closed by another click or a tab. Each test starts from Setup,
 * builds or sows through Play helpers, and reads the panels found with Scenes.Find. SecondPanels
 * and Headline reduce the building details to the panels that show and one line of text from the
 * panel, so that one theory can check every kind of building.
 */
using System;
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

            // Setup.Log runs the inspect and returns the log text written meanwhile; the next line
            // expects none.
            string errors = Setup.Log(() => Assert.IsType<BuildingDetails>(Play.Inspect(MapUtility.GetCenterPosition(dwelling))));

            Assert.Equal("", errors);
            BuildingDetails details = Scenes.Find<BuildingDetails>();
            Assert.True(details.gameObject.activeSelf);
            Assert.Equal("MapEntity_Dwelling", details.firstPanel.buildingNameText.Key);
            Assert.Equal("MapEntityDesc_Dwelling", details.firstPanel.buildingDescriptionText.Key);
            Assert.Equal(new[] { details.dwellingDetails.gameObject }, SecondPanels(details));
            // A new dwelling has no residents out of two places.
            Assert.Equal("Residents: 0 / 2", details.dwellingDetails.titleText.text);

            // A right click on a free cell opens nothing and closes the open details.
            Assert.Null(Play.Inspect(Play.FreeCell(), PointerEventData.InputButton.Right));
            Assert.False(details.gameObject.activeSelf);
        }

        [Theory]
        [InlineData("Warehouse", "slots: 8")]
        [InlineData("Workshop", "recipes: 1")]
        [InlineData("Fishing Building", "FishButton")]
        [InlineData("Mine", "MineButton")]
        [InlineData("Quarry", "QuarryButton")]
        [InlineData("Dwelling site", "0 / 6 h")]
        public void EachKindOfBuildingShowsItsOwnSecondPanelAlone(string kind, string shown)
        {
            Setup.Survival("1234");
            // The mine case builds a workshop first.
            if (kind == "Mine")
            {
                Play.FinishedBuilding("Workshop");
            }
            string name = kind.Replace(" site", "");
            Building.Building building;
            // A site gets its materials and is placed but not worked on, so its panel shows no
            // hours done out of six.
            if (kind.EndsWith(" site"))
            {
                Play.Bring("Oak Log", 20);
                Play.Bring("Reed Fiber", 20);
                building = Play.PlaceSite(name, Play.FindSite(name).Value);
            }
            else
            {
                building = Play.FinishedBuilding(name);
            }

            Assert.IsType<BuildingDetails>(Play.Inspect(MapUtility.GetCenterPosition(building)));

            BuildingDetails details = Scenes.Find<BuildingDetails>();
            Assert.Equal("MapEntity_" + name, details.firstPanel.buildingNameText.Key);
            // Assert.Single fails unless exactly one second panel is active, and it returns that
            // panel.
            GameObject panel = Assert.Single(SecondPanels(details));
            Assert.Equal(shown, Headline(details, panel));
        }

        [Fact]
        public void AHandSownSeedShowsWhenItWasSownAndWhatItSproutsInto()
        {
            Setup.Survival("1234");
            Play.Bring("Wheat Seeds", 1);
            Play.OpenPlantTab();
            Play.SelectPlantRecipe("Wheat Seeds");
            Vector2I cell = Play.FreeCell(p => PlantUtil.IsFertilizable(p, Village.Village.Instance.levelMap));
            Play.PlantAt(cell);
            // A turn ends before the inspect. The date shown below still names the turn the seed
            // was sown.
            Play.EndTurn();

            Assert.IsType<HandSownSeedDetails>(Play.Inspect(cell));

            HandSownSeedDetails details = Scenes.Find<HandSownSeedDetails>();
            Assert.Equal("MapEntity_Sown Wheat Seeds", details.titleText.Key);
            Assert.Equal("Planted on Year 1, day 1 (Turn 1)", details.plantedOnText.text);
            // What it sprouts into; when, only a farmer (farming level 1) can tell.
            PlantDetailsLine line = Assert.Single(details.plantDetails.GetComponentsInChildren<PlantDetailsLine>(true));
            Assert.Equal("MapEntity_Young Wheat", line.replacementEntityNameText.Key);
            // The condition shows "???" here, while the stage it grows into is shown.
            Assert.Equal("???", line.conditionText.text);
            Assert.True(details.plantDetails.evolutionTitle.activeSelf);
            Assert.False(details.plantDetails.spawnTitle.activeSelf);
        }

        [Fact]
        public void APlantsDetailsShowOnlyItsOwnStagesAfterAnotherPlants()
        {
            Setup.Survival("1234");
            // The berry bush details are opened first, so the oak's list below must not keep the
            // bush's lines.
            Play.OpenHarvestDetails(Play.FindOnMap("Berry Bush").positionOnMap);
            PlantDetails harvest = Play.OpenHarvestDetails(Play.FindOnMap("Oak Tree").positionOnMap).plantDetails;
            Assert.Equal(new[] { "MapEntity_Oak Sapling" }, Stages(harvest));

            string[] seeds = { "Wheat Seeds", "Berry Bush Seeds" };
            foreach (string item in seeds)
            {
                Play.Bring(item, 1);
            }
            Play.OpenPlantTab();
            Vector2I[] cells = new Vector2I[seeds.Length];
            // For each seed, the recipe is selected, then a fertile free cell is found, then the
            // seed is sown, so every search sees the sowings before it.
            for (int i = 0; i < seeds.Length; i++)
            {
                Play.SelectPlantRecipe(seeds[i]);
                cells[i] = Play.FreeCell(p => PlantUtil.IsFertilizable(p, Village.Village.Instance.levelMap));
                Play.PlantAt(cells[i]);
            }
            Play.EndTurn();
            // The wheat is inspected and then the bush, so the seed panel must show only the
            // bush's stage, with its title still the first child of the column.
            Play.Inspect(cells[0]);
            Play.Inspect(cells[1]);
            PlantDetails seed = Scenes.Find<HandSownSeedDetails>().plantDetails;
            Assert.Equal(new[] { "MapEntity_Berry Bush Sprout" }, Stages(seed));
            Assert.Equal(seed.evolutionTitle.transform, seed.evolutionColumn.GetChild(0));
            Assert.True(seed.evolutionTitle.activeSelf);
        }

        /// <summary>The next stages that a plant's details list.</summary>
        private static string[] Stages(PlantDetails details)
        {
            // Inactive lines are included, so lines left over from an earlier plant would be
            // counted.
            return details.GetComponentsInChildren<PlantDetailsLine>(true).Select(l => l.replacementEntityNameText.Key).ToArray();
        }

        [Fact]
        public void ASpecialActionEntityOffersItsActionOnceItsObjectivesAreCompleted()
        {
            Setup.Survival("1234");
            // The level asks to move the map; the raft at anchor waits for it.
            Village.Village.Instance.objectiveManager.Init(Content.CameraGoals);
            // Returns the cell where the raft was placed.
            Vector2I raft = Play.PlaceOnMap(Content.AnchoredRaft);

            Assert.IsType<SpecialActionEntityDetails>(Play.Inspect(raft));
            SpecialActionEntityDetails details = Scenes.Find<SpecialActionEntityDetails>();
            Assert.Equal(("AnchoredRaftTitle", "AnchoredRaftWaiting", "SetSail"), (details.titleText.Key, details.descriptionText.Key, details.actionButtonText.Key));
            // The action button stays hidden until the level's objectives are done.
            Assert.False(details.actionButton.gameObject.activeSelf);

            // Holding the left arrow moves the map and meets the camera objective, and inspecting
            // again refreshes the panel.
            Play.HoldKey(KeyCode.LeftArrow, 5);
            Play.Inspect(raft);
            Assert.Equal("AnchoredRaftReady", details.descriptionText.Key);
            Assert.True(details.actionButton.gameObject.activeSelf);
        }

        [Fact]
        public void AClickOnAnotherEntitySwapsTheDetailsAndATabClosesThem()
        {
            Setup.Survival("1234");
            Building.Building dwelling = Play.FinishedBuilding("Dwelling");
            Building.Building warehouse = Play.FinishedBuilding("Warehouse");
            TabSelector selector = Scenes.Find<TabSelector>();
            Play.Inspect(MapUtility.GetCenterPosition(dwelling));

            // Without closing the details first, as a player clicks from one to the next.
            Play.ClickCell(MapUtility.GetCenterPosition(warehouse), PointerEventData.InputButton.Left);
            // Two frames are played so the click is handled before the panels are read.
            Engine.PlayFrames(2);
            BuildingDetails details = Scenes.Find<BuildingDetails>();
            Assert.Equal("MapEntity_Warehouse", details.firstPanel.buildingNameText.Key);
            Assert.Equal(new[] { details.warehouseDetails.gameObject }, SecondPanels(details));
            // A right click on a bush shows the harvest panel as the selector's alternative
            // content and hides the building details.
            Play.ClickCell(Play.FindOnMap("Berry Bush").positionOnMap, PointerEventData.InputButton.Right);
            Engine.PlayFrames(2);
            Assert.IsType<HarvestDetailsPanel>(selector.AlternativeContent);
            Assert.False(details.gameObject.activeSelf);

            // Opening a tab clears the alternative content and hides the harvest panel.
            Play.OpenBuildTab();
            Assert.Null(selector.AlternativeContent);
            Assert.False(UIManager.Instance.harvestTooltip.harvestDetailsPanel.gameObject.activeSelf);
            Assert.Equal(Content.BuildTabItem, selector.SelectedTabItem);
            // The tab's item chosen again closes it, with its title, and the map's own tool is back.
            selector.SelectedTabItem = Content.BuildTabItem;
            // Selecting the same tab again leaves no tab selected, clears the "Build" title and
            // puts the default map tool back.
            Assert.Null(selector.SelectedTabItem);
            Assert.NotEqual("Build", selector.tabTitleText.GetComponent<UnityEngine.UI.Text>().text);
            Assert.IsType<Village.Manager.DefaultTool>(Village.Village.Instance.mapInteractionManager.CurrentTool);
            // The craft tab switches to the craft tool, and selecting it again brings back the
            // default tool.
            Play.OpenCraftTab();
            Assert.IsType<Village.Manager.CraftTool>(Village.Village.Instance.mapInteractionManager.CurrentTool);
            selector.SelectedTabItem = Content.CraftTabItem;
            Assert.IsType<Village.Manager.DefaultTool>(Village.Village.Instance.mapInteractionManager.CurrentTool);
        }

        [Fact]
        public void TheVisionKeyHeldWhileTheLevelLoadsTurnsTheElementCollidersOffOnceTheMapHasItsTool()
        {
            Setup.Title();
            // Tab is held for the whole game start, and the log errors from that start are
            // collected.
            Input.SetKey(KeyCode.Tab, true);
            string[] errors = Setup.Errors(() => Play.NewSurvivalGame("1234"));
            // Read while the key is still held, before it is released and a frame is played.
            bool held = Village.Village.Instance.levelMap.DisableElementColliders;
            Input.SetKey(KeyCode.Tab, false);
            Engine.PlayFrame();

            Assert.Empty(errors);
            Assert.True(held);
            Assert.False(Village.Village.Instance.levelMap.DisableElementColliders);
        }

        /// <summary>The building details' second panels that show.</summary>
        private static GameObject[] SecondPanels(BuildingDetails details)
        {
            // The building details' five second panels, one of which serves fishing, mine and
            // quarry alike.
            GameObject[] panels =
            {
                details.dwellingDetails.gameObject, details.warehouseDetails.gameObject, details.workshopDetails.gameObject,
                details.farmingBuildingDetails.gameObject, details.buildingSiteDetails.gameObject,
            };
            // activeSelf reads only each panel's own flag, not its parents'.
            return panels.Where(p => p.activeSelf).ToArray();
        }

        /// <summary>What a second panel shows first: the residents, the slots, the recipes made there, the action, or the hours.</summary>
        private static string Headline(BuildingDetails details, GameObject panel)
        {
            // Panels are compared by object, in a fixed order. Any panel other than the first four
            // falls through to the site's hours.
            if (panel == details.dwellingDetails.gameObject)
            {
                return details.dwellingDetails.titleText.text;
            }
            if (panel == details.warehouseDetails.gameObject)
            {
                // Counts the child entries of the stored item list, which reads 8 for a warehouse.
                return "slots: " + details.warehouseDetails.storedItemListContainer.transform.childCount;
            }
            if (panel == details.workshopDetails.gameObject)
            {
                return "recipes: " + details.workshopDetails.recipeListContainer.transform.childCount;
            }
            if (panel == details.farmingBuildingDetails.gameObject)
            {
                // The key of the panel's action button, such as "FishButton".
                return details.farmingBuildingDetails.okButtonKey.Key;
            }
            return details.buildingSiteDetails.timesText.text;
        }
    }
}

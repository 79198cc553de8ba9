/*
 * Shows newly available buildings grouped by building group: one container per group, topped with
 * that group's build-tab icon and holding one frame per building. The badge shows the total number
 * of new buildings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.EventReport;
using Jalmeria.Recipe;
using Jalmeria.Building;
using Jalmeria.UI.Build;

namespace Jalmeria.UI.Alert
{
	public class NewBuildingsAlert: AbstractAlert
	{
        public GameObject recipeGroupListContainer;

        public GameObject groupContainerPrefab;

        public ItemTypeFrame itemTypeFramePrefab;

        public NewBuildingsReport report;

        public override void InitContent()
        {
            // Grouping happens first, so each group's container is created once and then filled
            // with its buildings.
            Dictionary<BuildingGroup, List<Building.Building>> groupedBuildings = RecipeUtility.Group(report.newBuildings);
            foreach (BuildingGroup buildingGroup in groupedBuildings.Keys)
            {
                GameObject groupContainer = Instantiate(groupContainerPrefab, recipeGroupListContainer.transform, false);
                // The group icon is borrowed from the group's button in the build tab, so that tab
                // must have a button for every group that appears.
                groupContainer.GetComponentInChildren<Image>().sprite = UIManager.Instance.buildTabContent.GetBuildingGroupButton(buildingGroup).GetComponent<BuildingGroupButton>().defaultIcon;
                foreach (Building.Building building in groupedBuildings[buildingGroup])
                {
                    ItemTypeFrame itemTypeFrame = Instantiate(itemTypeFramePrefab, groupContainer.transform, false);
                    itemTypeFrame.itemIcon.sprite = building.icon;
                }
            }
            // The badge counts buildings, not groups.
            SetQuantity(report.newBuildings.Count);
        }
    }
}

/*
 * A tab page that shows the selected building in two panels: a shared first panel and one second
 * panel chosen by building type. SetData hides the second panel shown before, then picks the
 * construction-site panel for a building still being built. Otherwise it picks the first match
 * among dwelling, warehouse, workshop and farming building, and shows it; a building that matches
 * none gets no second panel. UpdateContent runs SetData again for the stored building, or hides
 * the alternative tab content when no building is stored.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.UI.Build;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class BuildingDetails : TabContent
    {
        public BuildingDetailsFirstPanel firstPanel;
        public DwellingDetails dwellingDetails;
        public WarehouseDetails warehouseDetails;
        public WorkshopDetails workshopDetails;
        public FarmingBuildingDetails farmingBuildingDetails;
        public BuildingSiteDetails buildingSiteDetails;

        private GameObject currentSecondPanel;
        private Jalmeria.Building.Building building;

        public void SetData(Jalmeria.Building.Building building)
        {
            this.building = building;

            firstPanel.SetData(building);

            // Hides the current second panel
            if(currentSecondPanel != null)
            {
                currentSecondPanel.SetActive(false);
                currentSecondPanel = null;
            }

            // The construction check comes first, so a building under construction gets the site
            // panel even if it already has a type component.
            if (building.IsBeingBuilt())
            {
                buildingSiteDetails.SetData(building);
                currentSecondPanel = buildingSiteDetails.gameObject;
            }
            else
            {
                // The checks run in order, so a building with several of these components gets
                // only the first matching panel: dwelling, then warehouse, then workshop.
                if (building.GetComponent<Dwelling>() != null)
                {
                    dwellingDetails.SetData(building.GetComponent<Dwelling>());
                    currentSecondPanel = dwellingDetails.gameObject;
                }
                else if (building.GetComponent<Warehouse>() != null)
                {
                    warehouseDetails.SetData(building.GetComponent<Warehouse>());
                    currentSecondPanel = warehouseDetails.gameObject;
                }
                else if(building.GetComponent<Workshop>() != null)
                {
                    workshopDetails.SetData(building.GetComponent<Workshop>());
                    currentSecondPanel = workshopDetails.gameObject;
                }
                else if(building.GetComponent<FarmingBuilding>() != null)
                {
                    farmingBuildingDetails.SetData(building.GetComponent<FarmingBuilding>());
                    currentSecondPanel = farmingBuildingDetails.gameObject;
                }
            }

            // Shows the new one
            if(currentSecondPanel != null)
            {
                currentSecondPanel.SetActive(true);
            }
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(gameObject);
            if (building == null)
            {
                Village.Village.Instance.tabSelector.HideAlternativeContent();
            }
            else
            {
                SetData(building);
            }
        }
    }
}

/*
 * Shows a finished building's details. OldBuildingDetails takes the selected map entity and keeps
 * its Building component. On each UpdateContent it creates a BuildingDetailsFirstPanel once and
 * then refreshes it. The panel fills in the icon, the localized name and description, the material
 * frames, the structure and thermic bars and the repair button visibility, and hands the building
 * to the repair and recycle tooltips. SetSelectedEntity must run before UpdateContent, because
 * SetData reads the building's fields directly.
 */
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.UI.Build;
using Jalmeria.UI.Time;
using Jalmeria.UI.Tab.Content.Selection;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{
    public class OldBuildingDetails : EntityDetails
    {
        protected Building.Building building;
        public BuildingDetailsFirstPanel firstPanelPrefab;
        protected BuildingDetailsFirstPanel firstPanel;

        public OldBuildingDetails() : base()
        {
        }

        public override void SetSelectedEntity(object entity)
        {
            // The entity must be a MonoBehaviour whose GameObject carries a Building component;
            // the result is only stored, and nothing is redrawn until UpdateContent.
            building = (entity as MonoBehaviour).GetComponent<Building.Building>();
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(gameObject);
            // The panel is built on the first refresh and reused afterwards; SetAsFirstSibling
            // keeps it above any other children of this tab.
            if (firstPanel == null)
            {
                firstPanel = Instantiate(firstPanelPrefab, transform);
                firstPanel.transform.SetAsFirstSibling();
            }
            firstPanel.SetData(building);
        }
    }

    public class BuildingDetailsFirstPanel : MonoBehaviour
    {
        public Image buildingImage;
        public LocalizedUIText buildingNameText;
        public LocalizedUIText buildingDescriptionText;

        public GameObject usedMaterialsContainer;
        public ItemTypeFrame itemTypeFrameSmallPrefab;
        public BuildingStarBar structureIndicator;
        public BuildingStarBar thermicIndicator;
        public GameObject usedMaterialsLabel;

        public RepairTooltip repairTooltip;
        public RecycleTooltip recycleTooltip;
        public Button repairButton;

        Building.Building building;

        /// <summary>
        /// Tooltips are pointed at the building again whenever the panel becomes visible; before
        /// the first SetData there is no building, so nothing is done.
        /// </summary>
        private void OnEnable()
        {
            if (building != null)
            {
                repairTooltip.SetBuilding(building);
                recycleTooltip.SetBuilding(building);
            }
        }

        public void SetData(Building.Building building)
        {
            this.building = building;
            this.buildingImage.sprite = building.icon;
            Utility.MakeImageFitParentButNotPixelated(buildingImage);
            this.buildingNameText.Key = LocalizationManager.Instance.GetKey(building.name, LocalizationManager.TranslationCateg.MapEntity);
            this.buildingDescriptionText.Key = LocalizationManager.Instance.GetKey(building.name, LocalizationManager.TranslationCateg.MapEntityDesc);
            // Clearing first keeps repeated SetData calls from stacking material frames left from
            // earlier buildings.
            Utility.RemoveAllChildren(usedMaterialsContainer);
            var materialRequirements = BuildingUtility.GetMaterialRequirements(building);
            // Indexes materialRequirements in step with the chosen essences, so both must have the
            // same length. Slots with zero quantity are skipped.
            for (int i = 0; i < building.buildingChosenEssences.Length; i++)
            {
                if (materialRequirements[i].quantity > 0)
                {
                    var itemTypeFrame = Instantiate(itemTypeFrameSmallPrefab, usedMaterialsContainer.transform, false);
                    itemTypeFrame.SetItem(building.GetChosenMaterialItem(i));
                }
            }
            // Buildings with zero maxStructure get no bars and no material label; the bars are
            // only given data when they will be shown.
            if (building.maxStructure > 0)
            {
                structureIndicator.SetData(building.CurrentStructure, building.maxStructure);
                thermicIndicator.SetData(building.CurrentThermic, building.maxThermic);
            }
            structureIndicator.gameObject.SetActive(building.maxStructure > 0);
            thermicIndicator.gameObject.SetActive(building.maxStructure > 0);
            usedMaterialsLabel.gameObject.SetActive(building.maxStructure > 0);

            // Repair appears only for a completed building that is damaged, so a site still under
            // construction never shows it.
            repairButton.gameObject.SetActive(!building.IsBeingBuilt() && building.IsDamaged());

            this.repairTooltip.SetBuilding(building);
            this.recycleTooltip.SetBuilding(building);
        }

        private void Update()
        {
            // A height of zero or less means layout has not sized the image yet, so
            // OptimalSizeImage is asked to adjust it every frame until the height is positive.
            if (buildingImage.rectTransform.sizeDelta.y <= 0)
            {
                buildingImage.GetComponent<OptimalSizeImage>().AdjustSize();
            }
        }
    }
}

/*
 * Drives the building tab of the construction UI. Picking a group button rebuilds the list of
 * buildings for that group. Picking a building fills the detail panel: for an unlocked building it
 * shows material requirement rows, each with its own selector, and the structure and thermal bars;
 * for a locked building it shows what unlocks it. Several parallel structures share one index per
 * material requirement: the two child lists, the bars and selectors arrays, and matReqQuantities.
 * The build button checks that the chosen materials are sufficient, then hands placement to the
 * build tool, and OnBuildingPlaced copies the chosen essences and bar totals onto the placed
 * building.
 */
using DG.Tweening;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.Save;
using Jalmeria.UI.Build;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Material;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Time;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{
    public class BuildTabContent : TabContent
    {
        /// <summary>
        /// Map tool that places the ghost building and starts the site; it receives the
        /// consumed-item info from StartSite and is switched to by OnBuildButtonClicked.
        /// </summary>
        public BuildTool buildTool;

        public LocalizedUIText buildingGroupTitleText;

        /// <summary>
        /// Shows the selected building's requiredBuildTime, set as both the current and the maximum
        /// value.
        /// </summary>
        public RequiredTimeBar requiredTimeBar;
        public LocalizedUIText buildingNameText;
        public LocalizedUIText buildingDescText;
        public Image constructiveProcessImage;
        /// <summary>
        /// Sums of the per-part structure and thermal bars, computed in UpdateGlobalBars and copied
        /// onto the building in OnBuildingPlaced.
        /// </summary>
        public BuildingStarBar mainStructureBar;
        public BuildingStarBar mainThermalBar;
        public Text mainStructureLabel;
        public Text mainThermalLabel;

        /// <summary>
        /// Hidden when no building is selected, when a locked building is shown, and while placing
        /// on the map.
        /// </summary>
        public GameObject panelSeparator;
        public GameObject buildingListContainer;
        public GameObject requiredElementBarsList;
        public GameObject requiredElementMaterialList;

        /// <summary>
        /// Group that Awake selects first, so the tab opens on a group the first time it is
        /// enabled.
        /// </summary>
        public BuildingGroupButton defaultGroupButton;

        public BuildingButton buildingButtonPrefab;
        public BuildingRequiredElementBars requiredElementBarsPrefab;
        public RequiredElementName requiredElementNamePrefab;
        public RequiredMaterialSelector requiredElementMaterialPrefab;
        /// <summary>
        /// Attribute names passed to RecipeUtility.GetBarAmount to compute each part's structure
        /// and thermal amounts from the selected material.
        /// </summary>
        public string structureAttributeName;
        public string thermalAttributeName;
        public RuntimeAnimatorController buildingElementSpriteAnimatorController;

        public GameObject materialsPanel;
        public GameObject freeBuildingPanel;
        public LocalizedUIText constructiveProcessDescriptionText;
        public LocalizedUIText constructiveProcessText;

        public Text startSiteMessage;
        /// <summary>
        /// Color that insufficient rows flash to when CanStartSite runs with flicker.
        /// </summary>
        public Color notEnoughMaterialBackgroundColor;

        /// <summary>
        /// Indexed by hotkey: element i answers to the input "Category" + (i + 1), so element 0 is
        /// Category1.
        /// </summary>
        public BuildingGroupButton[] buildingGroupButtons;

        public SkillIcon requiredSkillIcon;
        public TabSelector tabSelector;
        public BuildingDetails buildingDetails;

        public GameObject recipeListPanel;
        public GameObject placeOnMapPanel;
        public Text rotateBuildingKeyText;

        // used when the selected building is not unlocked :
        public GameObject nameAndDescriptionSection;
        /// <summary>
        /// Shown instead of the material panel for a locked building; it holds the workshop icons
        /// and the skill icon built in SetSelectedBuilding.
        /// </summary>
        public GameObject unlockRequirementsSection;
        public Transform unlockRequirementsContainer;
        public SkillIcon skillIconPrefab;
        public BuildingIcon buildingRequirementPrefab;

        public Building.Building SelectedBuilding
        {
            get
            {
                return this.selectedBuilding;
            }
        }

        /// <summary>
        /// Nullable because the group lookup may fail; when it is null the building list stays
        /// empty.
        /// </summary>
        private BuildingGroup? selectedBuildingGroup;
        /// <summary>
        /// One entry per material requirement, but only indices inside the construction process
        /// parts get bars. Entries for extra requirements stay null, which is why UpdateGlobalBars
        /// skips nulls.
        /// </summary>
        private BuildingRequiredElementBars[] requiredElementBarsArray;
        /// <summary>
        /// Parallel to requiredElementBarsArray and matReqQuantities. It stays null until an
        /// unlocked building is first shown, which UpdateStartSiteMessage checks.
        /// </summary>
        private RequiredMaterialSelector[] materialSelectors;
        private Building.Building selectedBuilding;

        private BuildingGroupButton selectedGroupButton;
        private BuildingButton selectedBuildingButton;

        /// <summary>
        /// Sets the field directly instead of calling SetSelectedGroupButton, so the group list is
        /// built only in OnEnable.
        /// </summary>
        private void Awake()
        {
            this.selectedGroupButton = this.defaultGroupButton;
        }

        /// <summary>
        /// Subscribes to language changes so the start-site message is translated again, and
        /// rebuilds the list for the current group so the unlock and requirement states are current
        /// every time the tab opens.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            LocalizationManager.Instance.onLanguageChanged += this.UpdateStartSiteMessage;
            this.SetSelectedGroupButton(this.selectedGroupButton);
        }

        /// <summary>
        /// Rebuilds the current group's list. SetSelectedGroup keeps the selected building only if
        /// it is still in that group, so the details come back as before.
        /// </summary>
        public override void UpdateContent()
        {
            Utility.HideToolTips(gameObject);
            this.SetSelectedGroupButton(this.selectedGroupButton);
        }

        /// <summary>
        /// Unsubscribes, matching OnEnable, and removes any ghost building left by the build tool
        /// so nothing stays on the map after the tab closes.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            LocalizationManager.Instance.onLanguageChanged -= this.UpdateStartSiteMessage;
            this.buildTool.RemoveGhostBuilding();
        }

        /// <summary>
        /// Restores the old button before disabling the new one. When the same button is passed
        /// again, as in OnEnable, it is first re-enabled and then disabled again, and the list is
        /// rebuilt all the same.
        /// </summary>
        public void SetSelectedGroupButton(BuildingGroupButton buildingGroupButton)
        {
            if (this.selectedGroupButton != null)
            {
                this.selectedGroupButton.GetComponent<Button>().interactable = true;
                this.selectedGroupButton.icon.sprite = this.selectedGroupButton.defaultIcon;
            }
            this.selectedGroupButton = buildingGroupButton;
            if (this.selectedGroupButton != null)
            {
                // The selected group's button is made non-interactable; the Update hotkey handler
                // relies on this to skip the group that is already shown.
                this.selectedGroupButton.GetComponent<Button>().interactable = false;
                SetSelectedGroup(this.selectedGroupButton.buildingGroupName, this.selectedGroupButton.GroupTitleKey);
                this.selectedGroupButton.icon.sprite = this.selectedGroupButton.selectedIcon;
            }
        }

        /// <summary>
        /// Only buildings that can be unlocked in this scenario get a button. Locked ones still
        /// appear and are marked through SetData's unlocked flag, along with whether the village's
        /// items currently meet their material requirements.
        /// </summary>
        private void SetSelectedGroup(string buildingGroupName, string groupTitleKey)
        {
            buildingGroupTitleText.Key = groupTitleKey;
            this.selectedBuildingGroup = Database.Instance.buildingList.GetBuildingGroup(buildingGroupName);
            Utility.RemoveAllChildren(this.buildingListContainer);
            BuildingButton selectedBuildingButton = null;
            BuildingButton firstBuildingButton = null;
            if (this.selectedBuildingGroup != null)
            {
                foreach (Building.Building building in ((BuildingGroup)this.selectedBuildingGroup).buildings)
                {
                    if (UnlocksManager.IsUnlockableInScenario(building))
                    {
                        BuildingButton buildingButton = Instantiate(this.buildingButtonPrefab, this.buildingListContainer.transform, false);
                        bool unlocked = Village.Village.Instance.unlocksManager.IsUnlocked(building);
                        buildingButton.SetData(building, RequirementsMet(building), unlocked);
                        if (firstBuildingButton == null)
                        {
                            firstBuildingButton = buildingButton;
                        }
                        // Keeps the current building selected if it is in the new group. Otherwise
                        // null is passed below, and the detail panel is cleared.
                        if (this.selectedBuilding == building)
                        {
                            selectedBuildingButton = buildingButton;
                        }
                    }
                }
            }
            SetSelectedBuildingButton(selectedBuildingButton);
        }

        /// <summary>
        /// Deselects the old button, then shows or hides every detail widget depending on whether a
        /// button is selected. It always returns to recipe-list mode by hiding the place-on-map
        /// panel.
        /// </summary>
        public void SetSelectedBuildingButton(BuildingButton buildingButton)
        {
            if (this.selectedBuildingButton != null)
            {
                this.selectedBuildingButton.SetSelected(false);
            }
            this.selectedBuildingButton = buildingButton;

            if (buildingButton == null)
            {
                materialsPanel.SetActive(false);
                freeBuildingPanel.SetActive(false);
            }
            buildingNameText.gameObject.SetActive(this.selectedBuildingButton != null);
            buildingDescText.gameObject.SetActive(this.selectedBuildingButton != null);
            if (this.selectedBuildingButton == null)
            {
                unlockRequirementsSection.SetActive(false);
            }
            constructiveProcessImage.gameObject.SetActive(this.selectedBuildingButton != null);
            mainStructureBar.gameObject.SetActive(this.selectedBuildingButton != null);
            mainThermalBar.gameObject.SetActive(this.selectedBuildingButton != null);
            mainStructureLabel.gameObject.SetActive(this.selectedBuildingButton != null);
            mainThermalLabel.gameObject.SetActive(this.selectedBuildingButton != null);
            requiredSkillIcon.gameObject.SetActive(this.selectedBuildingButton != null);
            panelSeparator.SetActive(this.selectedBuildingButton != null);
            placeOnMapPanel.SetActive(false);
            recipeListPanel.SetActive(true);
            if (this.selectedBuildingButton != null)
            {
                // SetSelectedBuilding later adjusts visibility again for the unlocked or locked
                // state, so it must run after the generic toggles above.
                selectedBuildingButton.SetSelected(true);
                requiredTimeBar.gameObject.SetActive(true);
                SetSelectedBuilding(this.selectedBuildingButton.building);
            }
            else
            {
                this.selectedBuilding = null;
                requiredTimeBar.gameObject.SetActive(false);
            }
            // While a building is chosen, the build tool only interacts with cell surfaces;
            // colliders are then updated to match the new tool state.
            this.buildTool.interactWithCellSurfaceOnly = buildingButton != null;
            Village.Village.Instance.mapInteractionManager.UpdateDisableElementColliders();
        }

        /// <summary>
        /// Clears the map highlight of the building selected before. For an unlocked building it
        /// rebuilds one left-column row and one material selector per requirement, so child index i
        /// in both lists always matches requirement i, hidden rows included. For a locked building
        /// it lists its unlock requirements instead.
        /// </summary>
        private void SetSelectedBuilding(Building.Building building)
        {
            if (this.selectedBuilding != null)
                Utility.SetBuildingSelected(this.selectedBuilding, false);
            this.selectedBuilding = building;

            if (Village.Village.Instance.unlocksManager.IsUnlocked(building))
            {
                requiredSkillIcon.SetData(null, 0);
                List<MaterialRequirement> materialRequirements = BuildingUtility.GetMaterialRequirements(building);
                // When a building needs no materials, the free-building panel replaces the
                // materials panel further down.
                bool noSiteRequiredItems = materialRequirements.Count == 0;
                // Any placement in progress with the build tool is cancelled, since the building
                // and its materials are changing.
                this.buildTool.Unplace();
                this.requiredTimeBar.SetTime(GetRequiredTime(), GetRequiredTime());
                buildingNameText.Key = LocalizationManager.Instance.GetKey(building.name, LocalizationManager.TranslationCateg.MapEntity);
                buildingDescText.Key = LocalizationManager.Instance.GetKey(building.name, LocalizationManager.TranslationCateg.MapEntityDesc);
                constructiveProcessDescriptionText.Key = LocalizationManager.Instance.GetKey(building.buildingProcess.name, LocalizationManager.TranslationCateg.ConstProcDescription);
                constructiveProcessText.Key = LocalizationManager.Instance.GetKey(building.buildingProcess.name, LocalizationManager.TranslationCateg.ConstProcProcess);
                constructiveProcessImage.sprite = building.buildingProcess.globalImage;
                constructiveProcessImage.gameObject.SetActive(building.buildingProcess.images.Length > 0);
                this.matReqQuantities = new int[materialRequirements.Count];
                Utility.RemoveAllChildren(this.requiredElementBarsList);
                Utility.RemoveAllChildren(this.requiredElementMaterialList);
                this.requiredElementBarsArray = new BuildingRequiredElementBars[materialRequirements.Count];
                this.materialSelectors = new RequiredMaterialSelector[materialRequirements.Count];
                for (int i = 0; i < materialRequirements.Count; i++)
                {
                    MaterialRequirement materialRequirement = materialRequirements[i];
                    List<AvailableItemInfo> availableItems = RecipeUtility.FindAvailableItems(Village.Village.Instance.GetItemInstances(true), materialRequirement);
                    // Requirements with an index inside the process parts get a bars row with the
                    // localized part name. Any extra requirement only gets a name row and no entry
                    // in requiredElementBarsArray.
                    if (i < building.buildingProcess.materialRequirements.Length)
                    {
                        this.requiredElementBarsArray[i] = Instantiate(this.requiredElementBarsPrefab, this.requiredElementBarsList.transform, false);
                        this.requiredElementBarsArray[i].text.Key = LocalizationManager.Instance.GetKey(building.buildingProcess.names[i], LocalizationManager.TranslationCateg.ConstProcPart);
                        // Rows with zero quantity are still created but hidden, so the child
                        // indices stay aligned with the requirement indices.
                        this.requiredElementBarsArray[i].gameObject.SetActive(materialRequirement.quantity > 0);
                    }
                    else
                    {
                        RequiredElementName requiredElementName = Instantiate(this.requiredElementNamePrefab, this.requiredElementBarsList.transform, false);
                        requiredElementName.nameText.Key = RecipeUtility.GetRequiredElementName(materialRequirement);
                        requiredElementName.gameObject.SetActive(materialRequirement.quantity > 0);
                    }
                    this.materialSelectors[i] = Instantiate(this.requiredElementMaterialPrefab, this.requiredElementMaterialList.transform, false);
                    this.materialSelectors[i].index = i;
                    // The one-argument overload is the listener, so a later change by the user
                    // also updates the start-site message.
                    this.materialSelectors[i].SelectionChangeListeners += this.OnMaterialSelected;
                    this.materialSelectors[i].SetData(availableItems, (int)materialRequirement.quantity, true);
                    // Fills this part's bars from the selector's first selection. The message
                    // update is skipped here and done once after the loop.
                    this.OnMaterialSelected(this.materialSelectors[i], false);
                    this.materialSelectors[i].gameObject.SetActive(materialRequirement.quantity > 0);
                    this.matReqQuantities[i] = (int)materialRequirement.quantity;
                }
                this.materialsPanel.gameObject.SetActive(!noSiteRequiredItems);
                this.freeBuildingPanel.gameObject.SetActive(noSiteRequiredItems);
                this.UpdateGlobalBars();
                UpdateStartSiteMessage();
                unlockRequirementsSection.SetActive(false);
                nameAndDescriptionSection.SetActive(true);
            }
            else
            {
                this.materialsPanel.SetActive(false);
                this.panelSeparator.SetActive(false);
                unlockRequirementsSection.SetActive(true);
                nameAndDescriptionSection.SetActive(false);
                Utility.RemoveAllChildren(unlockRequirementsContainer);
                // Each required workshop is shown as an icon. A workshop not yet unlocked gets the
                // locked sprite material, and its tooltip is turned off.
                foreach (WorkshopRequirement workshopReq in building.unlockWorkshopReqs)
                {
                    Building.Building workshopPrefabBuilding = workshopReq.workshopPrefab.GetComponent<Building.Building>();
                    bool unlocked = Village.Village.Instance.unlocksManager.IsUnlocked(workshopPrefabBuilding);
                    BuildingIcon workshopPrefabBuildingIcon = Instantiate(buildingRequirementPrefab, unlockRequirementsContainer, false);
                    workshopPrefabBuildingIcon.SetBuilding(workshopPrefabBuilding);
                    workshopPrefabBuildingIcon.icon.material = unlocked ? GameConstants.Instance.defaultSpriteMaterial : GameConstants.Instance.lockedRecipeSpriteMaterial;
                    workshopPrefabBuildingIcon.GetComponent<ToolTipDisplayer>().enabled = unlocked;
                    workshopPrefabBuildingIcon.indicator.gameObject.SetActive(false);
                }
                // A skill icon is added only when the required skill level is above zero.
                if (building.unlockSkillReq.minLevel > 0)
                {
                    SkillIcon buildingSkillIcon = Instantiate(skillIconPrefab, unlockRequirementsContainer, false);
                    buildingSkillIcon.SetData(building.unlockSkillReq.skill, building.unlockSkillReq.minLevel);
                }
            }
        }

        private int GetRequiredTime()
        {
            return selectedBuilding.requiredBuildTime;
        }

        /// <summary>
        /// Listener form that always refreshes the start-site message after a selection change.
        /// </summary>
        private void OnMaterialSelected(RequiredMaterialSelector selector)
        {
            OnMaterialSelected(selector, true);
        }

        /// <summary>
        /// Only process parts have bars, so selectors with a higher index skip straight to the
        /// totals. Each bar gets the same value for both arguments of SetData.
        /// </summary>
        private void OnMaterialSelected(RequiredMaterialSelector selector, bool updateStartSiteMessage)
        {
            if (selector.index < this.selectedBuilding.buildingProcess.materialRequirements.Length)
            {
                BuildingRequiredElementBars requiredElementBars = this.requiredElementBarsArray[selector.index];
                int structureAmount = RecipeUtility.GetBarAmount(this.structureAttributeName, selector, this.selectedBuilding.buildingProcess.attributeCalculations);
                requiredElementBars.structureBar.SetData(structureAmount, structureAmount);
                int thermalAmount = RecipeUtility.GetBarAmount(this.thermalAttributeName, selector, this.selectedBuilding.buildingProcess.attributeCalculations);
                requiredElementBars.thermalBar.SetData(thermalAmount, thermalAmount);
            }
            UpdateGlobalBars();
            if (updateStartSiteMessage)
            {
                UpdateStartSiteMessage();
            }
        }

        /// <summary>
        /// Adds up the structure and thermal amounts of every part that has bars; for example,
        /// parts with structure 3 and 4 give a main structure bar of 7. The main bars and labels
        /// are hidden when the process has no attribute calculations.
        /// </summary>
        private void UpdateGlobalBars()
        {
            bool hasAttributes = this.selectedBuilding.buildingProcess.attributeCalculations.Length > 0;
            if (hasAttributes)
            {
                int structureAmount = 0;
                int thermalAmount = 0;
                foreach (BuildingRequiredElementBars requiredElementBars in this.requiredElementBarsArray)
                {
                    if (requiredElementBars != null)
                    {
                        structureAmount += requiredElementBars.structureBar.Amount;
                        thermalAmount += requiredElementBars.thermalBar.Amount;
                    }
                }
                mainStructureBar.SetData(structureAmount);
                mainThermalBar.SetData(thermalAmount);
            }
            mainStructureLabel.gameObject.SetActive(hasAttributes);
            mainStructureBar.gameObject.SetActive(hasAttributes);
            mainThermalLabel.gameObject.SetActive(hasAttributes);
            mainThermalBar.gameObject.SetActive(hasAttributes);
        }

        /// <summary>
        /// Shows the part's own image when the process has one for that index, otherwise the global
        /// image. It highlights the left row and the selector at the same child index, which
        /// depends on the one-child-per-requirement alignment kept in SetSelectedBuilding.
        /// </summary>
        public void SelectConstructiveProcessPartIndex(int index)
        {
            constructiveProcessImage.sprite = index < this.selectedBuilding.buildingProcess.images.Length ?
                this.selectedBuilding.buildingProcess.images[index] : this.selectedBuilding.buildingProcess.globalImage;
            this.requiredElementBarsList.transform.GetChild(index).GetComponent<RequiredMaterialListLeftColumnElement>().SetSelected(true);
            this.requiredElementMaterialList.transform.GetChild(index).GetComponent<BuildingMaterialSelector>().SetSelected(true);
        }

        public void UnselectConstructiveProcessPartIndex(int index)
        {
            constructiveProcessImage.sprite = this.selectedBuilding.buildingProcess.globalImage;
            this.requiredElementBarsList.transform.GetChild(index).GetComponent<RequiredMaterialListLeftColumnElement>().SetSelected(false);
            this.requiredElementMaterialList.transform.GetChild(index).GetComponent<BuildingMaterialSelector>().SetSelected(false);
        }

        /// <summary>
        /// In god mode null is passed, so no consumed-item info is given; otherwise the info is
        /// built from the selectors in the material list together with matReqQuantities.
        /// </summary>
        public void StartSite(bool flicker = false)
        {
            this.buildTool.StartSite(GlobalControl.Instance.godMode ? null : Utility.GetConsumeItemInfoFromRequiredMaterialSelectors(requiredElementMaterialList, this.matReqQuantities));
        }

        /// <summary>
        /// Sets the message from the first selector whose selected item is not sufficient, with
        /// %itemName% replaced by that item's translated name. With flicker, every insufficient
        /// selector and its left row flash, the message flashes red, and the denied sound plays.
        /// Four yoyo loops of 0.25 seconds go to the color and back twice.
        /// </summary>
        private bool CanStartSite(bool flicker = false)
        {
            if (GlobalControl.Instance.godMode)
            {
                startSiteMessage.text = string.Empty;
                return true;
            }
            string notEnoughMaterialMessage = null;
            for (int i = 0; i < materialSelectors.Length; i++)
            {
                if (!this.materialSelectors[i].GetSelectedFrame().IsQuantitySufficient())
                {
                    if (notEnoughMaterialMessage == null)
                    {
                        notEnoughMaterialMessage = LocalizationManager.Instance.GetTranslation("NotEnoughMaterialMessage").Replace(
                        "%itemName%", LocalizationManager.Instance.GetTranslation(this.materialSelectors[i].GetSelectedFrame().GetItemInfo().item.name, LocalizationManager.TranslationCateg.Item));
                    }
                    if (flicker)
                    {
                        this.materialSelectors[i].GetComponent<Image>().DOColor(this.notEnoughMaterialBackgroundColor, 0.25f).SetLoops(4, DG.Tweening.LoopType.Yoyo);
                        this.requiredElementBarsList.transform.GetChild(i).GetComponent<Image>().DOColor(this.notEnoughMaterialBackgroundColor, 0.25f).SetLoops(4, DG.Tweening.LoopType.Yoyo);
                    }
                }
            }
            if (notEnoughMaterialMessage == null)
            {
                startSiteMessage.text = string.Empty;
                return true;
            }
            else
            {
                startSiteMessage.text = notEnoughMaterialMessage;
                if (flicker)
                {
                    startSiteMessage.DOColor(Color.red, 0.25f).SetLoops(4, DG.Tweening.LoopType.Yoyo);
                    FMODUnity.RuntimeManager.PlayOneShot(AudioManager.Instance.actionDeniedSound);
                }
                return false;
            }
        }

        /// <summary>
        /// Selectors are fetched with inactive ones included, so essence i matches requirement i
        /// even for hidden zero-quantity rows; an item without a Material component gives a null
        /// essence. Structure starts full at the main bar total.
        /// </summary>
        public void OnBuildingPlaced(Building.Building building)
        {
            RequiredMaterialSelector[] materialSelectors = this.requiredElementMaterialList.GetComponentsInChildren<RequiredMaterialSelector>(true);
            building.buildingChosenEssences = new MaterialEssence[materialSelectors.Length];
            for (int i = 0; i < building.buildingChosenEssences.Length; i++)
            {
                Jalmeria.Item.Material.Material material = materialSelectors[i].GetSelectedFrame().GetItemInfo().item.GetComponent<Jalmeria.Item.Material.Material>();
                building.buildingChosenEssences[i] = material == null ? null : material.essence;
            }
            building.maxStructure = mainStructureBar.Amount;
            building.CurrentStructure = building.maxStructure;
            building.maxThermic = mainThermalBar.Amount;
            // A zero build time or god mode finishes the construction at once. Otherwise a site UI
            // is created, the building details replace this tab's content, and the map returns to
            // the default tool with the new site selected.
            if (building.requiredBuildTime == 0 || GlobalControl.Instance.godMode)
            {
                Utility.SetBuildingSelected(building, false);
                if (building.siteUIOnMap != null)
                {
                    Destroy(building.siteUIOnMap.gameObject);
                }
                Village.Village.Instance.BuildingConstructionFinished(building);
            }
            else
            {
                UIOnMapManager.Instance.CreateBuildingSiteUIOnMap(building);
                this.buildingDetails.SetData(building);
                this.tabSelector.ShowAlternativeContent(this.buildingDetails);
                Village.Village.Instance.mapInteractionManager.SelectDefaultTool(true);
                Utility.SetBuildingSelected(building, true);
            }
            // A Mine is initialized in preference to a Quarry; a building with neither gets no
            // extra setup.
            Mine mine = building.GetComponent<Mine>();
            if (mine != null)
            {
                mine.Init();
            }
            else
            {
                Quarry quarry = building.GetComponent<Quarry>();
                if (quarry != null)
                {
                    quarry.Init();
                }
            }
            // The sound comes from the tab's selected building, not from the building parameter.
            FMODUnity.RuntimeManager.PlayOneShot(this.selectedBuilding.buildingProcess.buildingPlacedSound);
        }

        public void UpdateStartSiteMessage()
        {
            // There are no selectors until an unlocked building has been selected.
            if (this.materialSelectors != null)
            {
                CanStartSite();
            }
        }

        public void TryStartSite()
        {
            StartSite(true);
        }

        /// <summary>
        /// Matches on the group name and returns null when no button has that name.
        /// </summary>
        public BuildingGroupButton GetBuildingGroupButton(BuildingGroup buildingGroup)
        {
            foreach (BuildingGroupButton buildingGroupButton in buildingGroupButtons)
            {
                if (buildingGroupButton.buildingGroupName == buildingGroup.name)
                {
                    return buildingGroupButton;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the building's material requirements against the village's current item
        /// instances; used to mark list buttons as affordable or not.
        /// </summary>
        private static bool RequirementsMet(Building.Building building)
        {
            List<MaterialRequirement> materialRequirements = BuildingUtility.GetMaterialRequirements(building);
            return RecipeUtility.AreMaterialRequirementsMet(Village.Village.Instance.GetItemInstances(true), materialRequirements);
        }

        /// <summary>
        /// Required quantity per requirement index, parallel to materialSelectors; passed to the
        /// build tool when the site starts.
        /// </summary>
        private int[] matReqQuantities;

        /// <summary>
        /// Moves to map placement only if the materials are sufficient, with flicker so the user
        /// sees which rows are short. The rotate hint shows the key currently bound to
        /// RotateBuilding.
        /// </summary>
        public void OnBuildButtonClicked()
        {
            if (CanStartSite(true))
            {
                Village.Village.Instance.mapInteractionManager.SetSelectedTool(this.buildTool);
                freeBuildingPanel.SetActive(false);
                materialsPanel.SetActive(false);
                recipeListPanel.SetActive(false);
                panelSeparator.SetActive(false);
                placeOnMapPanel.SetActive(true);
                rotateBuildingKeyText.text = Village.Village.Instance.escMenu.optionsPanelInstance.rebindingMenu.GetRebindKeyName("RotateBuilding");
            }
        }

        /// <summary>
        /// The default tool is restored first. UpdateContent then rebuilds the list and reselects
        /// the building, which brings back the recipe-list panels.
        /// </summary>
        public void BackToSelectRecipeMode()
        {
            Village.Village.Instance.mapInteractionManager.SelectDefaultTool(true);
            UpdateContent();
        }

        /// <summary>
        /// Number-key group shortcuts run only while UI interaction is allowed and no interaction
        /// blocker is active. A disabled button, which is the current group, is skipped so its
        /// sound does not play again.
        /// </summary>
        private void Update()
        {
            if (InteractionManager.Instance.UIInteractionPermitted && InteractionManager.Instance.EnabledInteractionBlockerCount == 0)
            {
                for (int i = 0; i < this.buildingGroupButtons.Length; i++)
                {
                    if (RebindableInput.GetKeyDown("Category" + (i + 1)))
                    {
                        if (!buildingGroupButtons[i].GetComponent<Button>().interactable)
                        {
                            continue;
                        }
                        this.SetSelectedGroupButton(this.buildingGroupButtons[i]);
                        FMODUnity.RuntimeManager.PlayOneShot(this.buildingGroupButtons[i].GetComponent<FMODUnity.StudioEventEmitter>().Event);
                    }
                }
            }
        }
    }
}

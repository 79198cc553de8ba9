/*
 * Drives the planting tab: picking a plant group and a recipe, showing its time, skill and
 * material needs, and checking and doing the planting. Enabling the tab re-applies the current
 * group. That rebuilds the recipe buttons, restores the earlier recipe if present, builds a fresh
 * material selector and refreshes the message through CanPlant. TryPlant checks a cell, charges
 * the villager, rebuilds the group and has the plant tool place the plant. This tab sets
 * HarvestUtil.allowSoilLayerHarvest true only while the harvest soil group is chosen.
 */
using DG.Tweening;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.Save;
using Jalmeria.UI.Material;
using Jalmeria.UI.Plant;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{

    public class PlantTabContent : TabContent
    {
        public PlantTool plantTool;
        public Color notEnoughMaterialBackgroundColor;

        public GameObject selectedRecipePanel;
        public LocalizedUIText plantGroupTitleText;
        public LocalizedUIText plantNameText;
        public LocalizedUIText plantDescText;
        public GameObject harvestSoilText;
        public RequiredTimeBar requiredTimeBar;
        public RequiredSkillIcon requiredSkillIcon;
        public GameObject panelSeparator;
        public GameObject recipeListContainer;
        public GameObject requiredElementMaterialList;
        public PlantGroupButton defaultGroupButton;
        public PlantRecipeButton plantRecipeButtonPrefab;
        public RequiredMaterialSelector requiredElementMaterialPrefab;
        public Text messageText;
        public SkillRequirement defaultSkillRequirement;
        public Vector2I smallRecipeButtonSize;
        public Vector2I bigRecipeButtonSize;
        public GridLayoutGroup recipeButtonsLayout;
        /// <summary>
        /// selectedRecipe outlives group switches so that returning to a group can select it again;
        /// materialSelector is recreated for each recipe and must exist before CanPlant runs.
        /// </summary>
        private PlantRecipe selectedRecipe;
        private PlantGroupButton selectedGroupButton;
        private PlantRecipeButton selectedRecipeButton;
        private RequiredMaterialSelector materialSelector;
        public PlantGroupButton[] plantGroupButtons;
        public PlantGroupButton harvestSoilButton;
        public Text removeSoilInfoText;
        public Text placeSoilInfoText;

        public PlantTabContent() : base()
        {
        }

        void Awake()
        {
            // Before any click, the default group is the one applied by the first UpdateContent.
            this.selectedGroupButton = this.defaultGroupButton;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
            UpdateContent();
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(gameObject);
            this.SetSelectedGroupButton(this.selectedGroupButton);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
            // Leaving the tab removes the preview plant and turns soil harvesting off again.
            plantTool.RemoveGhostPlant();
            HarvestUtil.allowSoilLayerHarvest = false;
        }

        /// <summary>
        /// Linear search over the current buttons; returns null when no button matches.
        /// </summary>
        private PlantRecipeButton GetRecipeButton(PlantRecipe recipe)
        {
            var buttons = recipeListContainer.GetComponentsInChildren<PlantRecipeButton>();
            foreach (var button in buttons)
            {
                if (button.Recipe == recipe)
                {
                    return button;
                }
            }
            return null;
        }

        public void SetSelectedGroupButton(PlantGroupButton plantGroupButton)
        {
            // The previous button becomes clickable again with its default icon, and the new one
            // is disabled so it cannot be chosen twice. Passing the same button just re-applies
            // it, which UpdateContent and TryPlant use to rebuild the list.
            if (this.selectedGroupButton != null)
            {
                this.selectedGroupButton.GetComponent<Button>().interactable = true;
                this.selectedGroupButton.icon.sprite = this.selectedGroupButton.defaultIcon;
            }
            this.selectedGroupButton = plantGroupButton;
            if (this.selectedGroupButton != null)
            {
                // Groups flagged useBigButton lay out their recipe buttons at the big cell size.
                Vector2I cellSize = (plantGroupButton.useBigButton) ? bigRecipeButtonSize : smallRecipeButtonSize;
                recipeButtonsLayout.cellSize = cellSize;

                this.selectedGroupButton.GetComponent<Button>().interactable = false;
                this.selectedGroupButton.icon.sprite = this.selectedGroupButton.selectedIcon;
                SetSelectedGroup(this.selectedGroupButton.plantRecipeList);
            }
            // This is computed even for a null button, so soil harvest stays on only while the
            // harvest soil group is active.
            HarvestUtil.allowSoilLayerHarvest = plantGroupButton == harvestSoilButton;
        }

        private void SetSelectedGroup(PlantRecipeList recipeList)
        {
            // A group without a recipe list shows the harvest soil title and text instead of
            // recipe buttons, and clears any recipe selection.
            if (recipeList != null)
            {
                this.plantGroupTitleText.Key = LocalizationManager.Instance.GetKey(recipeList.name, LocalizationManager.TranslationCateg.PlantGroup);
                PlantRecipeButton selectedRecipeButton = null;
                PlantRecipeButton firstRecipeButton = null;
                // Buttons are rebuilt every time, so each button's availability reflects the
                // current skill, stock and action time.
                Utility.RemoveAllChildren(recipeListContainer);
                foreach (var recipe in recipeList.recipes)
                {
                    var recipeButton = UnityEngine.Object.Instantiate(this.plantRecipeButtonPrefab, this.recipeListContainer.transform, false);
                    recipeButton.SetData(recipe, RequirementsMet(recipe));
                    recipeButton.icon.sprite = recipe.grownUpPlant.GetComponent<MapEntityRenderer>().GetPreviewSprite();
                    if (firstRecipeButton == null)
                    {
                        firstRecipeButton = recipeButton;
                    }
                    // Selects again the recipe chosen earlier if this group contains it; otherwise
                    // no recipe stays selected.
                    if (this.selectedRecipe == recipe)
                    {
                        selectedRecipeButton = recipeButton;
                    }
                }
                SetSelectedRecipeButton(selectedRecipeButton);
            }
            else
            {
                SetSelectedRecipeButton(null);
                plantGroupTitleText.Key = "HarvestSoilTitle";
            }
            recipeListContainer.gameObject.SetActive(recipeList != null);
            harvestSoilText.SetActive(recipeList == null);
        }

        public void SetSelectedRecipeButton(PlantRecipeButton recipeButton)
        {
            if (this.selectedRecipeButton != null)
            {
                this.selectedRecipeButton.SetSelected(false);
            }
            // Choosing the button that is already selected deselects it. A rebuilt list hands in
            // new button objects, so restoring a recipe after a rebuild does not toggle it off.
            this.selectedRecipeButton = (this.selectedRecipeButton == recipeButton) ? null : recipeButton;
            if (this.selectedRecipeButton != null)
            {
                this.selectedRecipeButton.SetSelected(true);
                SetSelectedRecipe(this.selectedRecipeButton.Recipe);
            }
            else
            {
                this.selectedRecipe = null;
            }
            // The detail widgets are shown only while a recipe is selected.
            this.selectedRecipePanel.SetActive(this.selectedRecipe != null);
            this.plantNameText.gameObject.SetActive(this.selectedRecipe != null);
            this.plantDescText.gameObject.SetActive(this.selectedRecipe != null);
            this.requiredTimeBar.gameObject.SetActive(this.selectedRecipe != null);
            this.requiredSkillIcon.gameObject.SetActive(this.selectedRecipe != null);
            this.panelSeparator.gameObject.SetActive(this.selectedRecipe != null);
            // With a recipe selected the tool interacts only with cell surfaces, and the map's
            // element colliders are refreshed to match.
            plantTool.interactWithCellSurfaceOnly = this.selectedRecipeButton != null;
			Village.Village.Instance.mapInteractionManager.UpdateDisableElementColliders();
        }

        private void SetSelectedRecipe(PlantRecipe recipe)
        {
            this.selectedRecipe = recipe;
            this.plantNameText.Key = LocalizationManager.Instance.GetKey(recipe.grownUpPlant.name, LocalizationManager.TranslationCateg.MapEntity);
            this.plantDescText.Key = LocalizationManager.Instance.GetKey(recipe.grownUpPlant.name, LocalizationManager.TranslationCateg.MapEntityDesc);
            // The required time depends on the villager's skill progress, and the bar receives it
            // for both arguments.
            requiredTimeBar.SetTime(GetRequiredTime(), GetRequiredTime());
            requiredSkillIcon.SetData(defaultSkillRequirement.skill, defaultSkillRequirement.minLevel);
            Utility.RemoveAllChildren(requiredElementMaterialList);
            MaterialRequirement materialRequirement = selectedRecipe.GetMaterialRequirement();
            List<AvailableItemInfo> items = RecipeUtility.FindAvailableItems(Village.Village.Instance.GetItemInstances(true), materialRequirement);
            // Each recipe gets a new selector starting at index 0. Its selection changes refresh
            // the message, and calling the handler once here sets the first message.
            materialSelector = UnityEngine.Object.Instantiate(this.requiredElementMaterialPrefab, this.requiredElementMaterialList.transform, false);
            materialSelector.SetData(items, (int)materialRequirement.quantity, true);
            materialSelector.index = 0;
            materialSelector.SelectionChangeListeners += OnMaterialSelected;
            OnMaterialSelected(materialSelector);
            placeSoilInfoText.gameObject.SetActive(false);
            removeSoilInfoText.gameObject.SetActive(false);
            UpdateVariableTexts();
        }

        public PlantGroupButton GetSelectedPlantGroupButton()
        {
            return this.selectedGroupButton;
        }

        private void OnMaterialSelected(RequiredMaterialSelector selector)
        {
            UpdateVariableTexts();
        }

        private int GetRequiredTime()
        {
            // Derived from the recipe's base time and the selected villager's progress in the
            // default skill.
            return Utility.GetRequiredTime(this.selectedRecipe.requiredTime, Utility.GetProgress(VillagerSelector.Instance.SelectedVillager, defaultSkillRequirement.skill));
        }

        private void UpdateVariableTexts()
        {
            // CanPlant reads the selected recipe, so without one the message is left as it is.
            if (selectedRecipe != null)
            {
                CanPlant(false);
            }
        }

        private bool RequirementsMet(PlantRecipe plantRecipe)
        {
            // These are the same checks as in CanPlant without a cell: skill, materials in the
            // village stock and enough action time. They mark each recipe button as available or
            // not.
            return Utility.IsSkilledEnough(VillagerSelector.Instance.SelectedVillager, this.defaultSkillRequirement)
                   && RecipeUtility.IsMaterialRequirementMet(Village.Village.Instance.GetItemInstances(true), plantRecipe.GetMaterialRequirement())
                    && VillagerSelector.Instance.SelectedVillager.actionTime >= Utility.GetRequiredTime(plantRecipe.requiredTime, VillagerSelector.Instance.SelectedVillager, this.defaultSkillRequirement.skill);
        }

        public bool CanPlant(bool flicker = false, MapCell cell = null)
        {
            // God mode skips every check, including the tool's position check, and clears the
            // message.
            if (GlobalControl.Instance.godMode)
            {
                this.messageText.text = string.Empty;
                return true;
            }
            // Checks run in the order skill, material, time, fertility. The first failure sets the
            // message, but with flicker every failing widget shakes.
            string message = null;
            if (!Utility.IsSkilledEnough(VillagerSelector.Instance.SelectedVillager, this.defaultSkillRequirement))
            {
                message = LocalizationManager.Instance.GetTranslation("NotSkilledEnoughMessage");
                if (flicker)
                {
                    UIManager.Shake(requiredSkillIcon.gameObject);
                }
            }
            if (!materialSelector.GetSelectedFrame().IsQuantitySufficient())
            {
                MaterialRequirement materialRequirement = selectedRecipe.GetMaterialRequirement();
                // Names the chosen item when the requirement refers to a specific item, and the
                // material category otherwise.
                string itemName = materialRequirement.referenceItem ? Localization.LocalizationManager.Instance.GetTranslation(materialSelector.GetSelectedFrame().GetItemInfo().item.name, LocalizationManager.TranslationCateg.Item) : Localization.LocalizationManager.Instance.GetTranslation(materialRequirement.category.name, LocalizationManager.TranslationCateg.MatCateg);
                if (message == null)
                {
                    message = LocalizationManager.Instance.GetTranslation("NotEnoughMaterialMessage").Replace("%itemName%", itemName);
                }
                if (flicker)
                {
                    UIManager.Shake(materialSelector.gameObject);
                }
            }
            if (VillagerSelector.Instance.SelectedVillager.actionTime < GetRequiredTime())
            {
                if (message == null)
                {
                    message = LocalizationManager.Instance.GetTranslation("NotEnoughTimeMessage");
                }
                if (flicker)
                {
                    UIManager.Shake(requiredTimeBar.gameObject);
                }
            }
            // Fertility is checked only when a cell is given and no earlier check failed, and
            // never for recipes whose young plant is a soil layer.
            if (cell != null && message == null && !PlantUtil.IsFertilizable(cell.Position, Village.Village.Instance.levelMap) && selectedRecipe.youngPlant.GetComponent<SoilLayer>() == null /*harvest soil's always fine*/)
            {
                message = LocalizationManager.Instance.GetTranslation("NotEnoughFertilityWarning");
            }
            this.messageText.color = Color.white;
            if (message == null)
            {
                messageText.text = LocalizationManager.Instance.GetTranslation("CanPlantMessage");
                // Even while the can-plant message is shown, the result still depends on the
                // tool's current position.
                return plantTool.IsPositionValid();
            }
            else
            {
                messageText.text = message;
                if (flicker)
                {
                    // Four yoyo loops of 0.25 s flash the text to red and back twice, about one
                    // second in all.
                    this.messageText.DOColor(Color.red, 0.25f).SetLoops(4, LoopType.Yoyo);
                    RuntimeManager.PlayOneShot(AudioManager.Instance.actionDeniedSound);
                }
                return false;
            }
        }

        public MapEntity GetSelectedPlantEntityToGrow()
        {
            return (selectedRecipe == null) ? null : selectedRecipe.youngPlant;
        }

        public bool TryPlant(MapCell cell, bool flicker = false)
        {
            if (CanPlant(flicker, cell))
            {
                // Time is charged before the group is re-applied, so the rebuilt buttons see the
                // villager's reduced action time.
                VillagerSelector.Instance.SpendTime(GetRequiredTime(), defaultSkillRequirement);
                SetSelectedGroupButton(this.selectedGroupButton);
                RuntimeManager.PlayOneShot(selectedRecipe.plantSound);
                // In god mode no materials are passed for consumption.
                plantTool.PlacePlantOnMap(GlobalControl.Instance.godMode ? null : Utility.GetConsumeItemInfoFromRequiredMaterialSelectors(requiredElementMaterialList, selectedRecipe.requiredQuantity));
                return true;
            }
            return false;
        }

        private void Update()
        {
            // Keys Category1, Category2 and so on select the group buttons at index 0, 1 and so
            // on, but only while UI interaction is permitted and no blocker is active.
            if (InteractionManager.Instance.UIInteractionPermitted && InteractionManager.Instance.EnabledInteractionBlockerCount == 0)
            {
                for (int i = 0; i < plantGroupButtons.Length; i++)
                {
                    if (RebindableInput.GetKeyDown("Category" + (i + 1)))
                    {
                        SetSelectedGroupButton(plantGroupButtons[i]);
                        RuntimeManager.PlayOneShot(plantGroupButtons[i].GetComponent<StudioEventEmitter>().Event);
                    }
                }
            }
        }
    }
}

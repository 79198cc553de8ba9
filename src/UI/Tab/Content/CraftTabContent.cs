/*
 * Drives the crafting tab: a row of group buttons picks a recipe list, and each usable recipe in
 * it gets a button. Selecting a recipe fills a detail panel with time, skill, workshop and one
 * material selector per requirement. CanCraft checks the selected villager's skill, the chosen
 * materials, the remaining action time and the workshop, and writes the first failure to
 * messageText. Craft consumes the materials and places the product at once. When the craft
 * button's animation ends, DoCraft spends villager time, signals item changes and rebuilds the
 * current group. The selected group button, recipe and recipe button live in fields and are reused
 * on every rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Item;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.Save;
using Jalmeria.UI.Build;
using Jalmeria.UI.Craft;
using Jalmeria.UI.Material;
using DG.Tweening;
using Jalmeria.Item.Tool;
using FMODUnity;
using Jalmeria.Map;
using Jalmeria.Audio;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;

namespace Jalmeria.UI.Tab.Content
{
using Village = Jalmeria.Village.Village;

public class CraftTabContent : TabContent
{
	/// <summary>
	/// Attribute name passed to RecipeUtility.GetBarAmount to read how much each chosen material
	/// adds to a tool's strength bar.
	/// </summary>
	public string structureAttributeName;
	public CraftGroupButton[] craftGroupButtons;

	public Button craftButton;
	public GameObject selectedRecipePanel;
	public LocalizedUIText itemGroupTitleText;
	public Text recipeNameText;
	public LocalizedUIText recipeDescText;
	public RequiredTimeBar requiredTimeBar;
	public RequiredSkillIcon requiredSkillIcon;
	public WorkshopRequirementIcon workshopRequirementIcon;
	public GameObject panelSeparator;
	public GameObject recipeListContainer;
	public GameObject requiredElementNameList;
	public GameObject requiredElementMaterialList;
	public CraftGroupButton defaultGroupButton;

	public ProgressBarAnim craftButtonAnim;

	public Color notEnoughMaterialBackgroundColor;

	CraftRecipeList selectedRecipeList;
	CraftRecipe selectedRecipe;
	CraftGroupButton selectedGroupButton;
	CraftRecipeButton selectedRecipeButton;
	/// <summary>
	/// DoCraft sets this so the next recipe selection punch-scales the produced-quantity badge
	/// once; it is cleared right after.
	/// </summary>
	bool animateProducedQuantity;

	public CraftRecipeButton craftRecipeButtonPrefab;

	public RequiredElementName requiredElementNamePrefab;
	public ToolRequiredElementBar toolRequiredElementBarPrefab;
	public RequiredMaterialSelector requiredElementMaterialPrefab;
	/// <summary>
	/// One selector per material requirement of the selected recipe, in the same order as
	/// recipe.materialRequirements and as the rows under requiredElementNameList; Craft relies on
	/// that shared index.
	/// </summary>
	RequiredMaterialSelector [] materialSelectors;
	public Text messageText;

	public GameObject toolStrengthBarContainer;
	public BuildingStarBar toolStrengthBar;

	public float producedQuantityTweenDuration;

	public ScrollRect materialsScrollRect;

	public GameObject nameAndDescriptionSection;

	public GameObject unlockRequirementsSection;
	public Transform unlockRequirementsContainer;
	public SkillIcon skillIconPrefab;
	public BuildingIcon buildingRequirementPrefab;

	/// <summary>
	/// A group chosen before Awake is kept, otherwise the tab starts on the default group; the
	/// animation listener is how DoCraft runs after a craft.
	/// </summary>
	void Awake () {
		if (selectedGroupButton == null)
			selectedGroupButton = defaultGroupButton;
		craftButtonAnim.animationEndedListeners += OnCraftButtonAnimationEnd;
	}

	/// <summary>
	/// Language changes re-render the craft message and the recipe name; OnDisable removes the same
	/// two handlers so a hidden tab gets no callbacks.
	/// </summary>
	protected override void OnEnable () {
		base.OnEnable ();
		LocalizationManager.Instance.onLanguageChanged += UpdateCraftMessage;
		LocalizationManager.Instance.onLanguageChanged += UpdateRecipeName;
		UpdateContent ();
	}

	/// <summary>
	/// Re-applying the current group rebuilds the recipe list, so button states follow the latest
	/// items, skills and time.
	/// </summary>
	public override void UpdateContent () {
		Utility.HideToolTips (gameObject);
		SetSelectedGroupButton (selectedGroupButton);
	}

	protected override void OnDisable () {
		base.OnDisable ();
		LocalizationManager.Instance.onLanguageChanged -= UpdateCraftMessage;
		LocalizationManager.Instance.onLanguageChanged -= UpdateRecipeName;
	}

	/// <summary>
	/// The inequality check matters because SetSelectedRecipeButton toggles, and passing the
	/// already selected button would deselect it.
	/// </summary>
	public void SelectCraftableItem (CraftableItemInfo info) {
		SetSelectedGroupButton (info.button);
		CraftRecipeButton recipeButton = GetRecipeButton (info.recipe);
		if (selectedRecipeButton != recipeButton && recipeButton != null)
			SetSelectedRecipeButton (recipeButton);
	}

	/// <summary>
	/// Linear search of the shown list's buttons; returns null when the recipe has no button there,
	/// for example when it is not unlockable in the scenario.
	/// </summary>
	CraftRecipeButton GetRecipeButton (CraftRecipe recipe) {
		CraftRecipeButton [] buttons = recipeListContainer.GetComponentsInChildren<CraftRecipeButton> ();
		foreach (CraftRecipeButton button in buttons)
			if (button.Recipe == recipe)
				return button;
		return null;
	}

	/// <summary>
	/// The previous button becomes clickable again with its default icon, and the new one is made
	/// non-interactable so the active group can't be clicked again. Passing null clears the group
	/// without rebuilding the list.
	/// </summary>
	public void SetSelectedGroupButton (CraftGroupButton craftGroupButton) {
		if (selectedGroupButton != null) { // Recover last group icon
			selectedGroupButton.GetComponent<Button> ().interactable = true;
			selectedGroupButton.icon.sprite = selectedGroupButton.defaultIcon;
		}
		selectedGroupButton = craftGroupButton;
		if (selectedGroupButton != null) { // Change current group icon
			selectedGroupButton.GetComponent<Button> ().interactable = false;
			selectedGroupButton.icon.sprite = selectedGroupButton.selectedIcon;
			SetSelectedGroup (selectedGroupButton.craftRecipeList, selectedGroupButton.itemGroup);
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch. Recipes not unlockable in the scenario get no button, while
	/// locked ones still get one, flagged through IsUnlocked. The previous selectedRecipe stays
	/// selected when it appears in this list; otherwise nextButton stays null and the detail panel
	/// closes.
	/// </summary>
	void SetSelectedGroup (CraftRecipeList recipeList, ItemGroup itemGroup) {
		itemGroupTitleText.Key = LocalizationManager.Instance.GetKey (itemGroup.name, LocalizationManager.TranslationCateg.ItemGroup);
		selectedRecipeList = recipeList;
		CraftRecipeButton nextButton = null; // Find next recipe to display
		CraftRecipeButton firstButton = null;
		Utility.RemoveAllChildren (recipeListContainer);
		foreach (CraftRecipeGroup group in selectedRecipeList.groups) {
			foreach (CraftRecipe recipe in group.recipes) {
				if (UnlocksManager.IsUnlockableInScenario (recipe)) {
					CraftRecipeButton button = Instantiate (craftRecipeButtonPrefab, recipeListContainer.transform, false);
					button.SetData (recipe, RequirementsMet (recipe), Village.Instance.unlocksManager.IsUnlocked (recipe));
					if (firstButton == null)
						firstButton = button;
					if (selectedRecipe == recipe)
						nextButton = button;
				}
			}
		}
		SetSelectedRecipeButton (nextButton);
	}

	public void SetSelectedRecipeButton (CraftRecipeButton recipeButton) {
		if (selectedRecipeButton != null)
			selectedRecipeButton.SetSelected (false);
		// Passing the button that is already selected toggles it off and leaves no selection.
		selectedRecipeButton = selectedRecipeButton == recipeButton ? null : recipeButton;
		selectedRecipePanel.SetActive (selectedRecipeButton != null);
		if (selectedRecipeButton != null) {
			selectedRecipeButton.SetSelected (true);
			SetSelectedRecipe (selectedRecipeButton.Recipe);
			if (animateProducedQuantity) {
				animateProducedQuantity = false;
				// Punches the badge's scale by up to one unit on each axis with 10 vibrations,
				// settling back over producedQuantityTweenDuration seconds.
				selectedRecipeButton.quantityBackground.gameObject.transform.DOPunchScale (new Vector2 (1f, 1f), producedQuantityTweenDuration, 10);
			}
		} else
			selectedRecipe = null;
		// Hide if there's no recipe selected
		recipeNameText.gameObject.SetActive (selectedRecipeButton != null);
		recipeDescText.gameObject.SetActive (selectedRecipeButton != null);
		if (selectedRecipeButton == null) {
			unlockRequirementsSection.SetActive (false);
		}
		requiredTimeBar.gameObject.SetActive (selectedRecipeButton != null);
		requiredSkillIcon.gameObject.SetActive (selectedRecipeButton != null);
		// The workshop icon appears only when the recipe names a workshop prefab.
		workshopRequirementIcon.gameObject.SetActive (selectedRecipeButton != null &&
			selectedRecipeButton.Recipe.workshopRequirement.workshopPrefab != null);
		panelSeparator.gameObject.SetActive (selectedRecipeButton != null);
		if (selectedRecipeButton == null) {
			toolStrengthBarContainer.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// An unlocked recipe fills in name, description, time, skill, workshop and material rows; a
	/// locked recipe instead hides the detail panel and lists what it takes to unlock it.
	/// </summary>
	void SetSelectedRecipe (CraftRecipe recipe) {
		selectedRecipe = recipe;
		if (Village.Instance.unlocksManager.IsUnlocked (recipe)) {

			ToolCraftRecipe toolCraftRecipe = recipe as ToolCraftRecipe;//Can be null
			UpdateRecipeName ();
			recipeDescText.Key = LocalizationManager.Instance.GetKey (recipe.product.item.name, LocalizationManager.TranslationCateg.ItemDesc);
			// The first argument is the villager-specific time from GetRequiredTime and the second
			// the recipe's base time.
			requiredTimeBar.SetTime (GetRequiredTime (), selectedRecipe.requiredTime, selectedRecipe.skillRequirement.skill);
			requiredSkillIcon.SetData (recipe.skillRequirement.skill, recipe.skillRequirement.minLevel);
			toolStrengthBarContainer.SetActive (toolCraftRecipe != null);
			workshopRequirementIcon.SetRequirement (recipe.workshopRequirement);

			Utility.RemoveAllChildren (requiredElementNameList);
			Utility.RemoveAllChildren (requiredElementMaterialList);
			// Rows are rebuilt from scratch so their indices match recipe.materialRequirements.
			materialSelectors = new RequiredMaterialSelector [recipe.materialRequirements.Length];
			for (int i = 0; i < recipe.materialRequirements.Length; i++) {
				MaterialRequirement materialRequirement = recipe.materialRequirements [i];

				// Tool recipes use a strength bar in each row instead of a plain name, so
				// OnMaterialSelected can show each material's contribution.
				if(toolCraftRecipe==null){
					RequiredElementName name = Instantiate (requiredElementNamePrefab, requiredElementNameList.transform, false);
					name.nameText.Key = RecipeUtility.GetRequiredElementName(materialRequirement);
				}else {
					ToolRequiredElementBar bar = Instantiate(toolRequiredElementBarPrefab, requiredElementNameList.transform, false);
					bar.GetComponentInChildren<LocalizedUIText>().Key = RecipeUtility.GetRequiredElementName(materialRequirement);
				}

				// Each selector lists the village items that match this requirement and takes the
				// required quantity as its target.
				List<AvailableItemInfo> availableResources = RecipeUtility.FindAvailableItems (Village.Instance.GetItemInstances (true), materialRequirement);

				materialSelectors [i] = Instantiate (requiredElementMaterialPrefab, requiredElementMaterialList.transform, false);
				materialSelectors [i].SetData (availableResources, (int)materialRequirement.quantity);
				materialSelectors [i].index = i;
				materialSelectors [i].SelectionChangeListeners += OnMaterialSelected;

				// Called directly so the strength bars and the message reflect each selector's
				// initial choice before the player changes anything.
				OnMaterialSelected (materialSelectors [i]);

			}

			UpdateCraftMessage();

			unlockRequirementsSection.SetActive(false);
			nameAndDescriptionSection.SetActive(true);
		}
		else{

			selectedRecipePanel.SetActive (false);
			panelSeparator.SetActive (false);

			unlockRequirementsSection.SetActive(true);
			nameAndDescriptionSection.SetActive(false);
			Utility.RemoveAllChildren(unlockRequirementsContainer);
			// A workshop icon uses the locked-recipe material and has its tooltip disabled while
			// the workshop itself is not unlocked.
			if(recipe.workshopRequirement.workshopPrefab != null){
				Building.Building workshop = recipe.workshopRequirement.workshopPrefab.GetComponent<Building.Building>();
				bool workshopUnlocked = Village.Instance.unlocksManager.IsUnlocked(workshop);
				BuildingIcon workshopIcon = Instantiate(buildingRequirementPrefab, unlockRequirementsContainer, false);
				workshopIcon.SetBuilding(workshop);
				workshopIcon.icon.material = workshopUnlocked? GameConstants.Instance.defaultSpriteMaterial : GameConstants.Instance.lockedRecipeSpriteMaterial;
				workshopIcon.GetComponent<ToolTipDisplayer>().enabled = workshopUnlocked;
			}
			// A skill icon is added only when the recipe needs at least level 1.
			if(recipe.skillRequirement.minLevel > 0){
				SkillIcon skillIcon = Instantiate(skillIconPrefab, unlockRequirementsContainer, false);
				skillIcon.SetData(recipe.skillRequirement.skill, recipe.skillRequirement.minLevel);
			}
		}
	}

	/// <summary>
	/// Tool bars are matched to selectors by sibling index, which holds because both rows are
	/// instantiated in the same loop order.
	/// </summary>
	void OnMaterialSelected (RequiredMaterialSelector selector) {
		if (selectedRecipe is ToolCraftRecipe) {
			ToolRequiredElementBar toolStructureBar = requiredElementNameList.transform.GetChild (selector.transform.GetSiblingIndex ()).GetComponent<ToolRequiredElementBar> ();
			int amount = RecipeUtility.GetBarAmount (structureAttributeName, selector, (selectedRecipe as ToolCraftRecipe).attributeCalculations);
			toolStructureBar.structureBar.SetData (amount, amount);
			UpdateGlobalBar ();
		}
		UpdateCraftMessage();
	}

	/// <summary>
	/// Sums every tool bar into the overall strength; for example bars of 2, 3 and 4 give 9.
	/// </summary>
	void UpdateGlobalBar () {
		int amount = 0;
		ToolRequiredElementBar [] bars = requiredElementNameList.GetComponentsInChildren<ToolRequiredElementBar> ();
		foreach (ToolRequiredElementBar bar in bars)
			amount += bar.structureBar.Amount;

		toolStrengthBar.SetData (amount);
	}

	/// <summary>
	/// Worked cases: a base of 3 with Stupid gives 4 and with Craftsman gives 2; a base of 1 with
	/// Craftsman stays 1 because the decrement needs more than 1; both traits on a base of 1 give
	/// 2, then 1.
	/// </summary>
	int GetRequiredTime () {
		int requiredTime = Utility.GetRequiredTime (selectedRecipe.requiredTime, Utility.GetProgress (VillagerSelector.Instance.SelectedVillager, selectedRecipe.skillRequirement.skill));
		if (VillagerSelector.Instance.SelectedVillager.HasTrait (Villager.Trait.Stupid))
			requiredTime++;
		if (VillagerSelector.Instance.SelectedVillager.HasTrait (Villager.Trait.Craftsman) && requiredTime > 1)
			requiredTime--;
		return requiredTime;
	}

	/// <summary>
	/// With flicker, a failed check shakes or flashes the offending elements. On success,
	/// interactions stay blocked until DoCraft runs at the end of the button animation.
	/// </summary>
	public void Craft (bool flicker = false) {
		if (CanCraft (flicker)) {
			InteractionManager.Instance.SetAllInteractionsPermitted (false);
			craftButtonAnim.StartAnim ();
			// Check the first material location before consuming it
			Vector2I materialLocation = new Vector2I ();
			if (!GlobalControl.Instance.godMode) {
			// Reads the first selector's first instance, so outside god mode the recipe needs at
			// least one material requirement.
			materialLocation = materialSelectors [0].GetSelectedFrame ().GetItemInfo ().instances[0].GetComponent<MapEntity> ().positionOnMap;
			// Consume the materials
			if (!GlobalControl.Instance.godMode) {
				for (int i = 0; i < materialSelectors.Length; i++) {
					// Each quantity comes from the recipe entry with the same index as the
					// selector.
					RecipeUtility.ConsumeItems (materialSelectors [i].GetSelectedFrame ().GetItemInfo (), (int)selectedRecipe.materialRequirements [i].quantity);
				}
			}
			}
			// Instantiate the product
			ItemOnMap product = RecipeUtility.InstantiateProduct (selectedRecipe.product);
			if (GlobalControl.Instance.godMode) {
				// In god mode the product lands near the map centre, for example (32, 32) on a map
				// of size 64.
				Village.Instance.AddItemNearPosition (product, new Vector2I (Village.Instance.levelMap.size / 2, Village.Instance.levelMap.size / 2), 0, null, true);
			} else if (selectedRecipe.workshopRequirement.workshopPrefab == null) {
				// If there's no workshop requirement, spawn the product so it falls near the material location
				Village.Instance.AddItemNearPosition (product, materialLocation, 0, null, true);
			} else {
				// If there's a workshop requirement, spawn the product so it falls near the workshop
				Building.Building workshop = Village.Instance.FindWorkshop (selectedRecipe.workshopRequirement.workshopPrefab).GetComponent<Building.Building> ();
				Village.Instance.AddItemNearPosition (product, MapUtility.GetSouthernPosition (workshop), 0, null, true);
			}

			// Determine attributes if the product is a tool
			if (selectedRecipe is ToolCraftRecipe) {
				ToolInstance toolInstance = product.GetComponent<ToolInstance> ();
				// Uses and max uses both start at the summed strength times the multiplier; a
				// strength of 9 with a multiplier of 10 gives 90 uses.
				toolInstance.remainingUses = toolInstance.maxUses = toolStrengthBar.Amount * GameConstants.Instance.toolStrengthMultiplier;
			}
			RuntimeManager.PlayOneShot (selectedRecipe.craftSound);
		}
	}

	void UpdateCraftMessage () {
		// The return value is ignored; the call is only made to refresh messageText, which has
		// nothing to say while no recipe is selected.
		if (selectedRecipe != null)
			CanCraft (false);
	}

	/// <summary>
	/// Every check runs even after a failure so that, with flicker, each failing element is
	/// highlighted, while only the first failure's text is kept. God mode skips all checks.
	/// </summary>
	bool CanCraft (bool flicker = false) {
		if (GlobalControl.Instance.godMode) {
			messageText.text = string.Empty;
			return true;
		}
		// Store the first encountered error message;
		string message = null;
		// Check for skill level
		if (!Utility.IsSkilledEnough (VillagerSelector.Instance.SelectedVillager, selectedRecipe.skillRequirement)) {
			message = LocalizationManager.Instance.GetTranslation ("NotSkilledEnoughMessage");
			if (flicker)
				UIManager.Shake (requiredSkillIcon.gameObject);
		}

		// Check for material quantities
		RequiredMaterialSelector [] selectors = requiredElementMaterialList.GetComponentsInChildren<RequiredMaterialSelector> ();
		// Selector i, requirement i and name row i share an index, so a failure points at the
		// matching row.
		for (int i = 0; i < selectors.Length; i++) {
			if (!selectors [i].GetSelectedFrame ().IsQuantitySufficient ()) {
				// Requirements with a reference item name the selected item; the others name the
				// material category.
				string itemName = selectedRecipe.materialRequirements [i].referenceItem ?
					LocalizationManager.Instance.GetTranslation (selectors [i].GetSelectedFrame ().GetItemInfo ().item.name, LocalizationManager.TranslationCateg.Item) :
					LocalizationManager.Instance.GetTranslation (selectedRecipe.materialRequirements [i].category.name, LocalizationManager.TranslationCateg.MatCateg);

				if (message == null)
					message = LocalizationManager.Instance.GetTranslation ("NotEnoughMaterialMessage").Replace ("%itemName%", itemName);
				if (flicker) {
					// Four yoyo loops of 0.25 s flash to the warning colour and back twice, one
					// second in all.
					selectors [i].GetComponent<Image> ().DOColor (notEnoughMaterialBackgroundColor, 0.25f).SetLoops (4, LoopType.Yoyo);
					Transform requiredElementNameTransform = requiredElementNameList.transform.GetChild(i);
					RequiredElementName nameElement = requiredElementNameTransform.GetComponent<RequiredElementName>();
					Image imageToFlicker;
					// Plain rows expose a background image; rows without a RequiredElementName are
					// flashed through their own Image.
					if (nameElement != null) {
						imageToFlicker = nameElement.backgroundImage;
					} else {
						imageToFlicker = requiredElementNameTransform.GetComponent<Image>();
					}
					imageToFlicker.DOColor (notEnoughMaterialBackgroundColor, 0.25f).SetLoops (4, LoopType.Yoyo);
				}
			}
		}

		// Check if there's enough time
		if (VillagerSelector.Instance.SelectedVillager.actionTime < GetRequiredTime ()) {
			if (message == null)
				message = LocalizationManager.Instance.GetTranslation ("NotEnoughTimeMessage");
			if (flicker)
				UIManager.Shake (requiredTimeBar.gameObject);
		}

		// Check for workshop requirement
		if (selectedRecipe.workshopRequirement.workshopPrefab != null && !Village.Instance.HasWorkshop (selectedRecipe.workshopRequirement.workshopPrefab)) {
			if (message == null)
				message = LocalizationManager.Instance.GetTranslation ("WorkshopRequiredMessage");
			if (flicker)
				UIManager.Shake (workshopRequirementIcon.gameObject);
		}

		// If there was any error, show it on the message text
		if (message == null) {
			messageText.text = LocalizationManager.Instance.GetTranslation ("CanCraftMessage");
			return true;
		} else {
			messageText.text = message;
			if (flicker) {
				messageText.DOColor (Color.red, 0.25f).SetLoops (4, LoopType.Yoyo);
				RuntimeManager.PlayOneShot (AudioManager.Instance.actionDeniedSound);
			}
			return false;
		}
	}

	/// <summary>
	/// Runs once the craft button's progress animation finishes and completes the craft that Craft
	/// started.
	/// </summary>
	void OnCraftButtonAnimationEnd () {
		DoCraft ();
	}

	/// <summary>
	/// The time spent comes from GetRequiredTime, the same value the time bar shows.
	/// </summary>
	void DoCraft () {
		// Take current village time
		VillagerSelector.Instance.SpendTime (GetRequiredTime (), selectedRecipe.skillRequirement);

		// Refresh items availability
		if (Village.Instance.onVillageItemsChanged != null)
			Village.Instance.onVillageItemsChanged ();

		// The flag makes the rebuilt selection punch the quantity badge. Rebuilding the group
		// refreshes button availability after the materials and time changed, and interactions are
		// re-enabled last.
		animateProducedQuantity = true;
		SetSelectedGroupButton (selectedGroupButton);
		InteractionManager.Instance.SetAllInteractionsPermitted (true);
	}

	/// <summary>
	/// Returns the first button whose itemGroup matches, or null when none does.
	/// </summary>
	public CraftGroupButton GetCraftGroupButton (ItemGroup itemGroup) {
		foreach (CraftGroupButton itemGroupButton in craftGroupButtons)
			if (itemGroupButton.itemGroup == itemGroup)
				return itemGroupButton;
		return null;
	}

	void UpdateRecipeName () {
		if (selectedRecipe != null) {
			// A quantity of 1 picks the singular template; a quantity of 3 picks the plural one
			// and fills %quantity% with "3".
			recipeNameText.text = LocalizationManager.Instance.GetTranslation (selectedRecipe.product.quantity == 1 ? "CraftRecipeNameOne" : "CraftRecipeNameSeveral")
				.Replace ("%name%", LocalizationManager.Instance.GetTranslation (selectedRecipe.product.item.name, LocalizationManager.TranslationCateg.Item))
				.Replace ("%quantity%", selectedRecipe.product.quantity.ToString ());
		}
	}

	/// <summary>
	/// Decides whether a list button is shown as craftable: skill, village-wide material
	/// availability, action time and workshop must all hold, without reference to any chosen
	/// material selection.
	/// </summary>
	static bool RequirementsMet (CraftRecipe recipe) {
		return Utility.IsSkilledEnough (VillagerSelector.Instance.SelectedVillager, recipe.skillRequirement) &&
		RecipeUtility.AreMaterialRequirementsMet (Village.Instance.GetItemInstances (true), recipe.materialRequirements) &&
		VillagerSelector.Instance.SelectedVillager.actionTime >= Utility.GetRequiredTime (recipe.requiredTime, VillagerSelector.Instance.SelectedVillager,
			recipe.skillRequirement.skill) &&
		(recipe.workshopRequirement.workshopPrefab == null || Village.Instance.HasWorkshop (recipe.workshopRequirement.workshopPrefab));
	}

	void Update () {
		// Hotkeys work only while UI interaction is permitted and no interaction blocker is
		// enabled.
		if (InteractionManager.Instance.UIInteractionPermitted && InteractionManager.Instance.EnabledInteractionBlockerCount == 0) {
			for (int i = 0; i < craftGroupButtons.Length; i++) {
				// Binding "Category1" selects the first group, "Category2" the second, and so on.
				if (RebindableInput.GetKeyDown ("Category" + (i + 1))) {
					SetSelectedGroupButton (craftGroupButtons [i]);
					RuntimeManager.PlayOneShot (craftGroupButtons [i].GetComponent<StudioEventEmitter> ().Event);
				}
			}
		}
	}
}
}

/*
 * Shows one craft recipe in the crafting tab. SetData sets the icon. For an unlocked recipe it
 * also shows how much of the product the village has in stock and its requirements state. For a
 * locked recipe it hides the count and applies a locked material. The background always goes
 * through the overridden UpdateBackground, which forces the requirements-not-met sprite when the
 * recipe is locked. A click reports the button to the enclosing craft tab and plays the
 * recipe-select sound.
 */
using Jalmeria.Recipe;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Craft
{
    public class CraftRecipeButton : RecipeButton
    {
        public Image icon;
        private CraftRecipe recipe;
        public Text stockQuantityText;
        public Image quantityBackground;
        public Sprite inStockBackground;
        public Sprite notInStockBackground;
        public UnityEngine.Material lockedMaterial;

        private Tab.Content.CraftTabContent craftTabContent;

        private bool unlocked;

        void Awake()
        {
            craftTabContent = GetComponentInParent<Tab.Content.CraftTabContent>();
        }

        public void SetData(CraftRecipe recipe, bool requirementsMet, bool unlocked)
        {
            this.recipe = recipe;
            this.unlocked = unlocked;
            icon.sprite = recipe.icon;
            if (unlocked) {
                // Stock is the quantity found for the product item among the village's item
                // instances. A result of 0 selects the not-in-stock background.
                int stockQuantity = RecipeUtility.FindAvailableItems(Village.Village.Instance.GetItemInstances(true), recipe.product.item).quantity;
                stockQuantityText.text = stockQuantity.ToString();
                quantityBackground.sprite = (stockQuantity > 0) ? inStockBackground : notInStockBackground;
                // Only unlocked recipes set this. The locked branch of UpdateBackground never
                // reads it.
                RequirementsMet = requirementsMet;
            } else {
                quantityBackground.gameObject.SetActive(false);
                icon.material = lockedMaterial;
            }
            // Runs last so the override sees the unlocked flag stored above.
            UpdateBackground();
        }

        protected override void UpdateBackground()
        {
            if (unlocked) {
                base.UpdateBackground();
            } else {
                backgroundImage.sprite = requirementsNotMetBg;
            }
        }

        public CraftRecipe Recipe
        {
            get { return recipe; }
        }

        public void Click()
        {
            craftTabContent.SetSelectedRecipeButton(this);

            FMODUnity.RuntimeManager.PlayOneShot(Audio.AudioManager.Instance.selectRecipeSound);
        }
    }
}

/*
 * A recipe button for one plant recipe. SetData stores the recipe and whether its requirements are
 * met, then refreshes the inherited background. Click hands this button to the parent
 * PlantTabContent for selection and plays the select sound.
 */
using Jalmeria.Audio;
using Jalmeria.Recipe;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Plant
{
    public class PlantRecipeButton : RecipeButton
    {
        public Image icon;

        private PlantRecipe recipe;

        private Tab.Content.PlantTabContent plantTabContent;

        private void Awake()
        {
            plantTabContent = GetComponentInParent<Tab.Content.PlantTabContent>();
        }

        public PlantRecipe Recipe { get { return recipe; } }

        public void SetData(PlantRecipe recipe, bool requirementsMet)
        {
            this.recipe = recipe;
            RequirementsMet = requirementsMet;
            UpdateBackground();
        }

        public void Click()
        {
            plantTabContent.SetSelectedRecipeButton(this);
            FMODUnity.RuntimeManager.PlayOneShot(AudioManager.Instance.selectRecipeSound);
        }
    }
}

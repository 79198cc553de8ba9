/*
 * A recipe-style button in the build tab that shows one building and toggles it as the tab's
 * selection when clicked. SetData fills the icon and capacity indicator and greys the button out
 * when the building is locked. The overridden UpdateBackground keeps locked buttons on the
 * requirements-not-met background whatever the base class would pick.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Build
{
    public class BuildingButton : RecipeButton
    {
        public Image icon;
        public Building.Building building;
        public BuildingButtonIndicator indicator;

        private BuildTabContent buildTabContent;
        private Button button;
        private bool unlocked;

        private void Awake()
        {
            buildTabContent = GetComponentInParent<BuildTabContent>();
            button = GetComponent<Button>();
        }

        public void Click()
        {
            // Clicking the button of the building that is already selected passes null, which
            // deselects it. Any other click selects this button.
            buildTabContent.SetSelectedBuildingButton(buildTabContent.SelectedBuilding == building ? null : this);
            RuntimeManager.PlayOneShot(AudioManager.Instance.selectRecipeSound);
        }

        public void SetData(Building.Building building, bool requirementsMet, bool unlocked)
        {
            this.building = building;
            this.unlocked = unlocked;
            this.icon.sprite = this.building.icon;
            if (unlocked)
            {
                this.indicator.SetBuilding(building);
                base.RequirementsMet = requirementsMet;
            }
            else
            {
                this.indicator.gameObject.SetActive(false);
                this.icon.material = GameConstants.Instance.lockedRecipeSpriteMaterial;
            }
            UpdateBackground();
        }

        protected override void UpdateBackground()
        {
            if (unlocked)
                base.UpdateBackground();
            else
                this.backgroundImage.sprite = this.requirementsNotMetBg;
        }
    }
}

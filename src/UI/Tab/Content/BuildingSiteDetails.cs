/*
 * Lets the selected villager spend hours on a building under construction. SpendTime turns
 * villager hours into build hours, which are doubled for the Builder trait. It then advances the
 * building, blocks all interaction, animates the pressed button and reveals newly completed
 * elements one at a time. When a button's animation ends, SpendTimeAnimationFinished refreshes the
 * buttons or finalizes the construction, then lets interaction resume. SetData must come first,
 * because every property reads building.
 */
using FMODUnity;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{
    public class BuildingSiteDetails : MonoBehaviour, ProgressiveRequiredTimeBarCaller
    {
        public Button spend1HButton;
        public Button spend5HButton;
        public Button spendMaxTimeButton;
        public Text spend1HButtonText;
        public Text spend5HButtonText;
        public Text spendMaxTimeButtonText;
        public Text spentTimeTooltipText;
        public Text remainingTimeTooltipText;
        public Text totalTimeTooltipText;
        public Text timesText;
        public BuildingDetails buildingDetails;
        public TabSelector tabSelector;
        public float elementAppearanceDuration;

        /// <summary>
        /// State for the staggered reveal: the index of the next element to show and how many
        /// elements are still to come.
        /// </summary>
        int currentElementCount;
        int elementToAddCount;

        Building.Building building;

        private void Awake()
        {
            // All three buttons feed this one callback, and it is what re-enables interaction
            // after SpendTime disabled it.
            spend1HButton.GetComponentInChildren<ProgressBarAnim>().animationEndedListeners += SpendTimeAnimationFinished;
            spend5HButton.GetComponentInChildren<ProgressBarAnim>().animationEndedListeners += SpendTimeAnimationFinished;
            spendMaxTimeButton.GetComponentInChildren<ProgressBarAnim>().animationEndedListeners += SpendTimeAnimationFinished;
        }

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(Building.Building building)
        {
            this.building = building;
            UpdateContent();
        }

        public void UpdateContent()
        {
            // Visibility follows the cap. At 0 only a disabled 1h button shows. At 1 the 1h button
            // hides and the max button covers that hour. At 3 the 1h and max buttons show, and at
            // 6 all three show.
            int maxTime = this.MaxTimeToSpend;
            spend1HButton.gameObject.SetActive(maxTime > 1 || maxTime == 0);
            spend1HButton.interactable = maxTime > 0;
            spend5HButton.gameObject.SetActive(maxTime > 5);
            spendMaxTimeButton.gameObject.SetActive(maxTime >= 1);
            UpdateVariableTexts();
        }

        private int MaxTimeToSpend
        {
            get
            {
                // The cap is the remaining need limited by the villager's action time. For
                // example, 10 required and 3 spent leaves 7; a Builder needs ceil(3.5)=4, so with
                // 6 hours left the cap is 4.
                return Mathf.Min(this.RemainingTimeToSpend, VillagerSelector.Instance.SelectedVillager.actionTime);
            }
        }

        private int RemainingTimeToSpend
        {
            get
            {
                int remainingTime = building.requiredBuildTime - building.spentBuildTime;
                // A Builder works twice as fast, so only half the remaining build hours are
                // needed, rounded up so that an odd last hour is still paid.
                if (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Builder))
                    remainingTime = Mathf.CeilToInt(remainingTime / 2.0f);
                return remainingTime;
            }
        }

        private void UpdateVariableTexts()
        {
            this.timesText.text = LocalizationManager.Instance.GetTranslation("WorkOnBuildingTimes").Replace("%spent%", building.spentBuildTime.ToString()).Replace("%total%", building.requiredBuildTime.ToString());
            spend1HButtonText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", 1.ToString());
            spend5HButtonText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", 5.ToString());
            spendMaxTimeButtonText.text = LocalizationManager.Instance.GetTranslation("WorkOnBuildingMaxTime").Replace("%time%", MaxTimeToSpend.ToString());
            spentTimeTooltipText.text = LocalizationManager.Instance.GetTranslation("WorkOnBuildingSpendTimeText").Replace("%time", building.spentBuildTime.ToString());
            remainingTimeTooltipText.text = LocalizationManager.Instance.GetTranslation("WorkOnBuildingRemainingTimeText").Replace("%time", this.RemainingTimeToSpend.ToString());
            totalTimeTooltipText.text = LocalizationManager.Instance.GetTranslation("WorkOnBuildingTotalTimeText").Replace("%time", building.requiredBuildTime.ToString());
        }

        public void UseSpend1HourButton()
        {
            SpendTime(1, spend1HButton);
        }

        public void UseSpend5HourButton()
        {
            SpendTime(5, spend5HButton);
        }

        public void UseSpendMaxTimeButton()
        {
            SpendTime(MaxTimeToSpend, spendMaxTimeButton);
        }

        public void SpendTime(int reallySpentTime, Button usedButton)
        {
            // The villager pays reallySpentTime while the building advances by spentTime; a
            // Builder spending 4 hours adds 8 build hours.
            int spentTime = (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Builder)) ? reallySpentTime * 2 : reallySpentTime;
            InteractionManager.Instance.SetAllInteractionsPermitted(false);
            // Element counts are taken before spentBuildTime changes, because the gap between the
            // old and new count is the number of elements to reveal.
            this.currentElementCount = building.GetBuiltElementCount(building.spentBuildTime);
            this.elementToAddCount = building.GetBuiltElementCount(building.spentBuildTime + spentTime) - this.currentElementCount;
            VillagerSelector.Instance.SpendTime(reallySpentTime);
            building.spentBuildTime += spentTime;
            // At least one element duration is used, so the bar still animates, and the end
            // callback still fires, when no new element completes.
            float animDuration = Mathf.Max(1,elementToAddCount) * this.elementAppearanceDuration;
            building.siteUIOnMap.UpdateBar(true, animDuration);
            usedButton.GetComponentInChildren<ProgressBarAnim>().StartAnim(animDuration);
            if (this.elementToAddCount > 0)
            {
                AddBuildingElementWithFadeIn();
            }
            RuntimeManager.PlayOneShot(building.buildingProcess.workOnBuildingSound);
        }

        public void SpendTimeAnimationFinished()
        {
            // While the building still counts as being built, the buttons and texts are recomputed
            // for the new remaining time; otherwise construction is finalized.
            if (building.IsBeingBuilt())
            {
                UpdateContent();
            }
            else
            {
                ConstructionFinished();
            }
            InteractionManager.Instance.SetAllInteractionsPermitted(true);
        }

        private void ConstructionFinished()
        {
            // Deselects the building and removes its on-map site bar before the village is told,
            // then switches the details view to the finished building.
            Utility.SetBuildingSelected(building, false);
            if (building.siteUIOnMap != null)
            {
                Destroy(building.siteUIOnMap.gameObject);
            }
            Village.Village.Instance.BuildingConstructionFinished(building);
            buildingDetails.SetData(building);
        }

        private void AddBuildingElementWithFadeIn()
        {
            // The element at currentElementCount in the building's element list is shown next.
            // With 2 built and 3 to add, elements 2, 3 and 4 appear at 0, d and 2d, where d is
            // elementAppearanceDuration.
            BuildingElementInstance elementInstance = building.GetElementInstances(true)[this.currentElementCount];
            elementInstance.gameObject.SetActive(true);
            building.GetComponent<BuildingRenderer>().AddElementSprites(elementInstance, Village.Village.Instance.levelMap);
            currentElementCount++;
            elementToAddCount--;
            if (this.elementToAddCount > 0)
            {
                // Invoke looks the method up by its name string, so renaming this method would
                // stop later reveals without an error.
                Invoke("AddBuildingElementWithFadeIn", this.elementAppearanceDuration);
            }
        }
    }
}

/*
 * Shows a storm report: its type, its strength, and icons for the buildings it destroyed. SetData
 * stores the report, sets the type key, rebuilds the icon list and fills the texts.
 * UpdateVariableTexts reruns on language changes while the panel is enabled and reads the stored
 * report, so SetData must come first.
 */
using UnityEngine;
using Jalmeria.Journal;
using UnityEngine.UI;
using Jalmeria.UI.Build;
using Jalmeria.Localization;

namespace Jalmeria.UI.Journal
{
    public class StormReportPanel : MonoBehaviour
    {
        public LocalizedUIText stormTypeText;
        public Text strengthText;
        public Text destroyedBuildingsText;
        public GameObject destroyedBuildingsScrollView;
        public GameObject destroyedBuildingsList;
        public BuildingIcon buildingIconPrefab;

        private StormReportData data;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(StormReportData data)
        {
            this.data = data;
            // The type label gets a localization key, not text, so it is not rebuilt in
            // UpdateVariableTexts.
            this.stormTypeText.Key = data.stormTypeLangKey;

            // Old icons are removed first so that reusing the panel for a new report does not keep
            // earlier buildings.
            Utility.RemoveAllChildren(destroyedBuildingsList);

            foreach (Building.Building destroyedBuilding in data.destroyedBuildings)
            {
                BuildingIcon destroyedBuildingIcon = Instantiate(buildingIconPrefab, destroyedBuildingsList.transform, false);
                destroyedBuildingIcon.SetBuilding(destroyedBuilding);
            }

            // With no destroyed buildings the scroll view is hidden, while the count text below
            // still reads 0.
            destroyedBuildingsScrollView.SetActive(data.destroyedBuildings.Count > 0);

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // The translated templates have their placeholders replaced with the storm strength
            // and the destroyed-building count.
            strengthText.text = LocalizationManager.Instance.GetTranslation("StormAlertStrengthInfo").Replace("%strength%", data.stormStrength.ToString());
            destroyedBuildingsText.text = LocalizationManager.Instance.GetTranslation("StormDestroyedBuildings").Replace("%qty%", data.destroyedBuildings.Count.ToString());
        }
    }
}

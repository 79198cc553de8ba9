/*
 * Builds one key panel per entry of usefulKeyNames inside usefulKeyTextsContainer. The list is
 * built once in Start and rebuilt on each language change while enabled, but only when
 * RebindableData.Instance exists.
 */
using UnityEngine;
using Jalmeria.Localization;
using UnityEngine.UI;

namespace Jalmeria.UI.TitleScreen
{
    public class UsefulKeysPanel : MonoBehaviour
    {
        public UsefulKeyPanel usefulKeyPanelPrefab;
        public GameObject usefulKeyTextsContainer;

        public string[] usefulKeyNames;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateContent;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateContent;
        }

		void Start()
        {
			UpdateContent();
        }

		public void UpdateContent()
        {
            // Without RebindableData the container keeps whatever panels it already holds.
            if (RebindableData.Instance != null)
            {
                // Clearing first keeps repeated rebuilds from stacking duplicate panels.
                Utility.RemoveAllChildren(usefulKeyTextsContainer);

                foreach (string usefulKeyName in usefulKeyNames)
                {
                    var usefulKeyPanel = Instantiate(usefulKeyPanelPrefab, usefulKeyTextsContainer.transform, false);
                    usefulKeyPanel.SetData(usefulKeyName);
                }
            }
		}
    }
}

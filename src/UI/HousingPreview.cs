/*
 * Shows how many villagers have housing out of the total. The count label and background switch
 * between OK and KO styles. It refreshes when the village's items or villager list change, and
 * rebuilds the localized tooltip on language changes from the counts it stored.
 */
using Jalmeria.Localization;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class HousingPreview : MonoBehaviour
    {
        public Text housedVillagerCountText;
        public Text totalVillagerCountText;
        public Image background;
        public Sprite backgroundOK;
        public Sprite backgroundKO;
        public Color colorOK;
        public Color colorKO;
        public Text toolTipText;
        /// <summary>
        /// Stored so UpdateVariableTexts can rebuild the tooltip after a language change without
        /// asking the village again.
        /// </summary>
        private int housedVillagerCount;
        private int totalVillagerCount;

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        void Start()
        {
            // Subscribed in Start rather than OnEnable, so these handlers remain registered while
            // the object is disabled.
            Village.Village.Instance.onVillageItemsChanged += UpdateContent;
            Village.Village.Instance.onVillagerListChanged += UpdateContent;
        }

        public void UpdateContent()
        {
            // Skips the refresh when the village or its villager list does not exist yet.
            if (Village.Village.Instance != null && Village.Village.Instance.Villagers != null)
            {
                UpdateContent(Village.Village.Instance.Villagers.Count, Village.Village.Instance.GetHousedVillagerCount());
            }
        }

        private void UpdateContent(int totalVillagerCount, int housedVillagerCount)
        {
            this.housedVillagerCount = housedVillagerCount;
            this.totalVillagerCount = totalVillagerCount;

            housedVillagerCountText.text = housedVillagerCount.ToString();
            totalVillagerCountText.text = totalVillagerCount.ToString();

            // Styled OK when the housed count reaches the total. So 5 of 5 and 0 of 0 are OK, and
            // 3 of 5 is KO.
            housedVillagerCountText.color = housedVillagerCount >= totalVillagerCount ? colorOK : colorKO;
            background.sprite = housedVillagerCount >= totalVillagerCount ? backgroundOK : backgroundKO;

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // Fills the %total% and %assigned% placeholders, where assigned is the housed count.
            toolTipText.text = LocalizationManager.Instance.GetTranslation("HousingPreviewTooltip").Replace("%total%", totalVillagerCount.ToString()).Replace("%assigned%", housedVillagerCount.ToString());
        }
    }
}

/*
 * Tab content for a hand-sown seed: its title, preview image, the turn it was planted and an
 * embedded PlantDetails panel for its growth. SetData stores the seed, builds the plant detail
 * lines and then renders everything. If the seed is missing, UpdateContent asks the tab selector
 * to hide the alternative content instead of rendering. While the tab is enabled, a language
 * change redraws the planted-on text.
 */
using Jalmeria;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Map.Renderer;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content
{
    public class HandSownSeedDetails : TabContent
    {
        public LocalizedUIText titleText;
        public Image image;
        public Text plantedOnText;
        public PlantDetails plantDetails;

        private HandSownSeed entity;
        /// <summary>
        /// Preferred-height limit passed to the layout helper for the preview image.
        /// </summary>
        private static int MAX_IMAGE_HEIGHT = 164;

        protected override void OnEnable()
        {
            base.OnEnable();
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(HandSownSeed entity)
        {
            this.entity = entity;
            // PlantDetails.SetData must come before UpdateContent, because
            // plantDetails.UpdateContent only refreshes lines that SetData created.
            plantDetails.SetData(entity.GetComponent<Map.Plant.Plant>());
            UpdateContent();
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(this.gameObject);
            // The entity is a component, so this check is also true once the seed's object has
            // been destroyed.
            if (entity == null)
            {
                Jalmeria.Village.Village.Instance.tabSelector.HideAlternativeContent();
                return;
            }
            titleText.Key = LocalizationManager.Instance.GetKey(entity.GetComponent<MapEntity>().name, LocalizationManager.TranslationCateg.MapEntity);
            image.sprite = entity.GetComponent<MapEntityRenderer>().GetPreviewSprite();
            Utility.SetParentLayoutElementPreferredHeightIfNeeded(image, MAX_IMAGE_HEIGHT);
            UpdateVariableTexts();
            plantDetails.UpdateContent();
        }

        /// <summary>
        /// This is also called on language change, when no seed may be set or the seed may be gone.
        /// </summary>
        private void UpdateVariableTexts()
        {
            if (entity == null)
            {
                return;
            }
            // The turn text comes from the seed's ChangingWithTime appearance turn; a seed without
            // that component would fail here.
            plantedOnText.text = LocalizationManager.Instance.GetTranslation("PlantedOn").Replace("%turn%", Utility.GetFullTurnInfoText(entity.GetComponent<ChangingWithTime>().appearanceTurn));
        }
    }
}

/*
 * Shows a special action entity: its title, description, preview image, and an action button that
 * appears only once the entity's objectives are completed. DoAction ends the level through
 * LevelController, passing the entity's MapEntity. SetData must run before UpdateContent, because
 * UpdateContent dereferences the entity without checking it.
 */
using Jalmeria;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{
    public class SpecialActionEntityDetails : TabContent
    {
        public LocalizedUIText titleText;
        public LocalizedUIText descriptionText;
        public Button actionButton;
        public LocalizedUIText actionButtonText;
        public Image image;

        protected SpecialActionEntity entity;

        public void SetData(SpecialActionEntity entity)
        {
            this.entity = entity;
            UpdateContent();
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(this.gameObject);
            titleText.Key = entity.titleKey;
            descriptionText.Key = entity.GetDescriptionKey();
            actionButtonText.Key = entity.actionButtonKey;
            // Visibility is re-evaluated only when UpdateContent runs.
            actionButton.gameObject.SetActive(entity.AreObjectivesCompleted());
            image.sprite = entity.GetComponent<MapEntityRenderer>().GetPreviewSprite();
        }

        public void DoAction()
        {
            LevelController.Instance.OnLevelEnd(entity.GetComponent<MapEntity>());
        }
    }
}

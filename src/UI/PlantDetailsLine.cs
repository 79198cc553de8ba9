/*
 * Shows one next-stage row: the entity's preview sprite, its localized name and description, and a
 * condition text giving the turns until it appears. One of the two SetData overloads stores the
 * source (an evolution or a spawner), and UpdateContent then renders it. The turn count is shown
 * only when the village's best farmer skill reaches a threshold from GameConstants; otherwise an
 * unknown-condition text is shown. While the row is enabled, a language change rebuilds the
 * condition text.
 */
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Map.Renderer;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class PlantDetailsLine : MonoBehaviour
    {
        public Image nextStageImage;
        public Text conditionText;
        public Sprite noNextEntitySprite;
        public LocalizedUIText replacementEntityNameText;
        public LocalizedUIText replacementEntityNameDesc;
        /// <summary>
        /// Set by either SetData overload. PlantDetails creates a fresh line for each call, so only
        /// one of plantEvolutionData and entitySpawner is set on a given line.
        /// </summary>
        private MapEntity replacementEntity;
        private EntitySpawner entitySpawner;
        private PlantDetails.PlantEvolutionData plantEvolutionData;

        private void OnEnable()
        {
            // Subscribed only while enabled and removed in OnDisable, so a disabled line does not
            // react to a language change.
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }
        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(PlantDetails.PlantEvolutionData plantEvolutionData)
        {
            this.plantEvolutionData = plantEvolutionData;
            replacementEntity = plantEvolutionData.replacementEntity;
        }

        public void SetData(EntitySpawner entitySpawner)
        {
            this.entitySpawner = entitySpawner;
            replacementEntity = entitySpawner.spawn;
        }

        public void UpdateContent()
        {
            // Entities without a MapEntityRenderer fall back to the placeholder sprite, just as a
            // missing entity does.
            if (replacementEntity == null || replacementEntity.GetComponent<MapEntityRenderer>() == null)
            {
                nextStageImage.sprite = noNextEntitySprite;
            }
            else
            {
                nextStageImage.sprite = replacementEntity.GetComponent<MapEntityRenderer>().GetPreviewSprite();
            }
            // With no replacement entity, the name and description keys are left unchanged.
            if (replacementEntity != null)
            {
                replacementEntityNameText.Key = LocalizationManager.Instance.GetKey(replacementEntity.name, LocalizationManager.TranslationCateg.MapEntity);
                replacementEntityNameDesc.Key = LocalizationManager.Instance.GetKey(replacementEntity.name, LocalizationManager.TranslationCateg.MapEntityDesc);
            }
            // The tooltip is turned off when there is nothing to describe.
            nextStageImage.GetComponent<ToolTipDisplayer>().enabled = replacementEntity != null;

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // Uses the highest farmer skill level in the whole village, not the selected
            // villager's level.
            float spawnTimeRecognitionLevel = Village.Village.Instance.GetMaxSkillLevel(GameConstants.Instance.farmerSkill);
            string condition = LocalizationManager.Instance.GetTranslation("PlantConditionUnkown");
            // The evolution branch comes first. On an evolution line with too little skill, the
            // spawner branch also fails because entitySpawner is null, so the unknown text stays.
            if (plantEvolutionData != null && spawnTimeRecognitionLevel >= GameConstants.Instance.requiredFarmerSkillToShowEvolutionDetails)
            {
                // A delay of 0 or less means the evolution is overdue.
                if (plantEvolutionData.delay <= 0)
                {
                    condition = LocalizationManager.Instance.GetTranslation("NoRoomToGrow");
                }
                else
                {
                    // The %turn% placeholder gets the delay captured in SetData, for example "3".
                    // It is not recomputed as turns pass.
                    condition = LocalizationManager.Instance.GetTranslation("PlantTimeCondition").Replace("%turn%", plantEvolutionData.delay.ToString());
                }
            }
            else if (entitySpawner != null && spawnTimeRecognitionLevel >= GameConstants.Instance.requiredFarmerSkillToShowSpawnDetails)
            {
                // The spawn delay, unlike the evolution delay, is recomputed from the calendar and
                // climate on each refresh.
                condition = LocalizationManager.Instance.GetTranslation("PlantTimeCondition").Replace("%turn%", Village.Village.Instance.levelMap.calendar.YearPeriodToDelay(entitySpawner.spawnPeriod,
                    Village.Village.Instance.levelMap.climate).ToString());
            }
            conditionText.text = condition;
        }
    }
}

using System.Collections.Generic;
using Jalmeria.Localization;
using Jalmeria.Objectives;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Window
{
    /// <summary>
    /// Lists the scenario's revealed objectives, active ones (each followed by its custom panel if
    /// it has one) and then completed ones. The badge counts objectives revealed while the window
    /// was closed.
    /// </summary>
    public class ObjectivesWindow : Window
    {
        public Transform activeObjectivesList;
        public Transform completedObjectivesList;
        public GameObject completedObjectivesTitle;
        public Text objectiveTextPrefab;
        public NewInfoNumber newObjectivesNumber;

        private List<Objective> activeObjectives = new List<Objective>();
        private List<Objective> completedObjectives = new List<Objective>();
        private int newObjectives;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateContent;
            // A scenario can keep its objectives in sight: then the window does not close on its keys.
            allowClose = !LevelController.Instance.IsCurrentLevelCampaign() || LevelController.Instance.CurrentScenario.allowCloseObjectives;
            newObjectives = 0;
            newObjectivesNumber.SetNumber(0);
            UpdateContent();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            LocalizationManager.Instance.onLanguageChanged -= UpdateContent;
        }

        public void SetObjectives(List<Objective> activeObjectives, List<Objective> completedObjectives)
        {
            this.activeObjectives = activeObjectives;
            this.completedObjectives = completedObjectives;
            UpdateContent();
        }

        public void SetNewObjectives(int quantity)
        {
            if (!gameObject.activeSelf)
            {
                newObjectives += quantity;
                newObjectivesNumber.SetNumber(newObjectives);
            }
        }

        /// <summary>
        /// Active objectives refresh the window whenever their count changes.
        /// </summary>
        private void UpdateContent()
        {
            Utility.RemoveAllChildren(activeObjectivesList);
            foreach (Objective objective in activeObjectives)
            {
                AddLine(activeObjectivesList, objective);
                if (objective.customUIPanelPrefab != null)
                {
                    Instantiate(objective.customUIPanelPrefab, activeObjectivesList, false);
                }
                objective.onInfoChange -= UpdateContent;
                objective.onInfoChange += UpdateContent;
            }

            Utility.RemoveAllChildren(completedObjectivesList);
            foreach (Objective objective in completedObjectives)
            {
                objective.onInfoChange -= UpdateContent;
                AddLine(completedObjectivesList, objective);
            }
            completedObjectivesTitle.SetActive(completedObjectives.Count > 0);
        }

        private void AddLine(Transform list, Objective objective)
        {
            Instantiate(objectiveTextPrefab, list, false).text = objective.GetText();
        }
    }
}

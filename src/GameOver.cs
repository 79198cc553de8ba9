/*
 * Shows the game-over message for the cause given to SetData and hides the listed objects when
 * enabled. While enabled, it rebuilds the message whenever the language changes, so the text
 * follows the current locale.
 */
using UnityEngine;
using Jalmeria.Objectives;
using UnityEngine.UI;
using Jalmeria.Localization;
using Jalmeria.Village;

namespace Jalmeria
{
	public class GameOver : MonoBehaviour
	{
        public Text messageText;
        public GameObject[] toHideOnGameOver;

        public enum GameOverCause { AllVillagersDead, DefeatObjectiveCompleted, MissedDeadline }
        private GameOverCause gameOverCause;
        /// <summary>
        /// Only read for DefeatObjectiveCompleted, so it may stay null for the other causes.
        /// </summary>
        private Objective objective;

		public void SetData(GameOverCause gameOverCause, Objective objective = null)
        {
            this.gameOverCause = gameOverCause;
            this.objective = objective;
            UpdateVariableTexts();
        }

        private void OnEnable()
        {
            // Paired with the removal in OnDisable, so a re-enabled panel never holds two
            // subscriptions.
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
            foreach(GameObject objectToHide in toHideOnGameOver)
            {
                objectToHide.SetActive(false);
            }
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        private void UpdateVariableTexts()
        {
            switch (gameOverCause)
            {
                case GameOverCause.AllVillagersDead:
                    // %value% gets the calendar's display turn; for example, turn 12 puts "12"
                    // into the translated sentence.
                    messageText.text = LocalizationManager.Instance.GetTranslation("GameLostAllVillagersDead").Replace("%value%", Village.Village.Instance.levelMap.calendar.DisplayTurn.ToString());
                    break;
                case GameOverCause.DefeatObjectiveCompleted:
                    messageText.text = LocalizationManager.Instance.GetTranslation(objective.gameLostMessageKey);
                    break;
                case GameOverCause.MissedDeadline:
                    messageText.text = LocalizationManager.Instance.GetTranslation("GameLostMissedDeadline");
                    break;
            }
        }
    }
}

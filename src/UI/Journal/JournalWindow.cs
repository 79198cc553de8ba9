/*
 * Fills the end-of-turn journal window from one TurnReportData and keeps its localized texts
 * current. SetData switches between the empty and non-empty layouts, then rebuilds the villager,
 * storm and newcomer sections from the report. UpdateVariableTexts builds the date, turn and tip
 * texts. It runs after each SetData and again on every language change while the window is
 * enabled. Pressing Confirm fades the window out.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Journal;
using Jalmeria.Localization;

namespace Jalmeria.UI.Journal
{
    public class JournalWindow : Window.Window
    {
        public FadingUI fadingUI;
        public Text yearAndDayText;
        public Text turnNumberText;

        public GameObject villagerReportList;
        public GameObject villagerReportTitle;
        public VillagerReportPanel villagerReportPanelPrefab;

        public GameObject stormReportTitle;
        public StormReportPanel stormReportPanel;

        public GameObject[] emptyJournalObjects;
        public GameObject[] nonEmptyJournalObjects;

        public GameObject newcomersPanel;
        public GameObject newcomersTitle;
        public NewcomerReportImage newcomerReportImagePrefab;

        public Text tipText;

        /// <summary>
        /// Kept so a language change can rebuild the texts without a new report. Null means an
        /// empty journal.
        /// </summary>
        private TurnReportData data;

        /// <summary>
        /// The handler is added here and removed in OnDisable, so only an active window reacts to
        /// language changes.
        /// </summary>
        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        /// <summary>
        /// A null report shows only the empty-journal objects and leaves every section untouched.
        /// Otherwise each section is cleared and rebuilt, so calling this again for a new turn does
        /// not stack old entries.
        /// </summary>
        public void SetData(TurnReportData data)
        {
            this.data = data;

            foreach(GameObject emptyJournalObject in emptyJournalObjects)
            {
                emptyJournalObject.SetActive(data == null);
            }

            foreach (GameObject nonEmptyJournalObject in nonEmptyJournalObjects)
            {
                nonEmptyJournalObject.SetActive(data != null);
            }

            if (data != null)
            {
                // Villager reports //
                Utility.RemoveAllChildren(villagerReportList);
                // The list and its title are hidden when there are no villager reports, but the
                // list is still cleared first.
                villagerReportList.SetActive(data.villagerReportDatas.Length > 0);
                villagerReportTitle.SetActive(data.villagerReportDatas.Length > 0);
                foreach (VillagerReportData villagerReportData in data.villagerReportDatas)
                {
                    VillagerReportPanel newVillagerReportPanel = Instantiate(villagerReportPanelPrefab, villagerReportList.transform, false);
                    newVillagerReportPanel.SetData(villagerReportData);
                }

                // Storm report //
                stormReportPanel.gameObject.SetActive(data.stormReportData != null);
                stormReportTitle.gameObject.SetActive(data.stormReportData != null);

                // StormReportPanel.SetData reads fields of its argument, so it is only called when
                // a storm report exists.
                if (data.stormReportData != null)
                {
                    stormReportPanel.SetData(data.stormReportData); 
                }

                // Newcomers //
                Utility.RemoveAllChildren(newcomersPanel);

                newcomersPanel.SetActive(data.newcomers.Length > 0);
                newcomersTitle.SetActive(data.newcomers.Length > 0);

                for (int i = 0; i < data.newcomers.Length; i++)
                {
                    NewcomerReportImage newcomerReportImage = Instantiate(newcomerReportImagePrefab, newcomersPanel.transform);
                    newcomerReportImage.SetData(data.newcomers[i]);
                }

                // Runs last, after the report is stored, because the texts read data.
                UpdateVariableTexts();
            }
        }

        private void UpdateVariableTexts()
        {
            // An empty report has no variable texts.
            if (data == null)
            {
                return;
            }

            // The display counts sixteen turns per year, with both parts starting at 1. For
            // example, turn 17 gives year 2, day 2, and turn number 18.
            int year = data.turn / 16 + 1;
            int day = data.turn % 16 + 1;

            yearAndDayText.text = LocalizationManager.Instance.GetTranslation("ReportYearAndDay").Replace("%year%", year.ToString()).Replace("%day%", day.ToString());
            turnNumberText.text = LocalizationManager.Instance.GetTranslation("ReportTurn").Replace("%turn%", (data.turn + 1).ToString());

            // A missing tip leaves the old tip text in place, but the line below hides its parent
            // in that case.
            if (data.tip != null)
            {
                tipText.text = data.tip.GetText();
            }

            // The tip box shows only when a tip exists and either the game is in Survival mode or
            // the current scenario allows end-of-day tips.
            tipText.transform.parent.gameObject.SetActive(data.tip != null && (LevelController.Instance.GameMode == GameConstants.GameMode.Survival || LevelController.Instance.CurrentScenario.allowEndOfDayTips));
        }

        public override void Update()
        {
            base.Update();

            // Confirm closes the journal only while UI interaction is permitted. The fade itself
            // is left to FadingUI.
            if(InteractionManager.Instance.UIInteractionPermitted && RebindableInput.GetKeyDown("Confirm"))
            {
                // CLOSE //
                fadingUI.FadeOut();
            }
        }
    }
}

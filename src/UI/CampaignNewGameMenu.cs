/*
 * The campaign new-game menu. It lists the scenarios, shows the selected one's details, and slides
 * between a scenario page and a team-selection page before a game starts. UpdateContent rebuilds
 * the list and picks a scenario. The details button then starts the game at once when the scenario
 * has a fixed team, or slides to team selection. The button's label and enabled state follow the
 * content's x position, which is compared exactly against pos1 and pos2.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Save;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using DG.Tweening;

namespace Jalmeria.UI
{
    public class CampaignNewGameMenu : MonoBehaviour
    {
        public RectTransform rectTransform;
        public RectTransform content;
        public int size1;
        public int size2;
        public int pos1;
        public int pos2;
        public float slideDuration;
        public GameObject scenarioList;
        public ScenarioListItem scenarioListItemPrefab;
        public ScenarioDetails scenarioDetails;
        public Button scenarioDetailsButton;
        public LocalizedUIText scenarioDetailsButtonText;
        public MainMenuController mainMenuController;
        public TeamSelectionPanel teamSelectionPanel;
        public FadingUI playFullVersionDialog;

        private ScenarioListItem selectedScenarioListItem;

        private void OnDisable()
        {
            // Clears the global flag every time the menu is disabled, including when Cancel closes
            // it in Update.
            GlobalControl.Instance.openCampaignMenuOnTitleScreen = false;
        }

        private void Start()
        {
            UpdateContent();
        }

        public void UpdateContent()
        {
            selectedScenarioListItem = null;

            Utility.RemoveAllChildren(scenarioList);

            for (int i = 0; i < CampaignManager.Instance.scenarios.Length; ++i)
            {
                ScenarioListItem scenarioListItem = Instantiate(scenarioListItemPrefab, scenarioList.transform, false);
                scenarioListItem.campaignMenu = this;
                scenarioListItem.SetData(CampaignManager.Instance.scenarios[i], CampaignManager.Instance.ScenarioDatas[i], CampaignManager.Instance.IsLocked(CampaignManager.Instance.scenarios[i]));

                // Keeps the current candidate unless it is cleared and the new item is not. The
                // result is the earliest uncleared scenario, or the first scenario when all are
                // cleared. Example: cleared, cleared, uncleared, uncleared selects the third item.
                if (selectedScenarioListItem == null || (selectedScenarioListItem.ScenarioData.cleared && !scenarioListItem.ScenarioData.cleared))
                {
                    selectedScenarioListItem = scenarioListItem;
                }
            }

            SelectScenarioListItem(selectedScenarioListItem);
        }

        public void SelectScenarioListItem(ScenarioListItem scenarioListItem)
        {
            // When called from UpdateContent, the old and new item are the same, so that item is
            // unselected and then selected again.
            selectedScenarioListItem.SetSelected(false);

            selectedScenarioListItem = scenarioListItem;
            scenarioDetails.SetData(scenarioListItem.Scenario);

            selectedScenarioListItem.SetSelected(true);

            UpdateScenarioDetailsButton();
        }

        private void ToggleSlide()
        {
            // This is an exact comparison: while a tween is running, the position matches neither
            // value and nothing happens.
            if (content.anchoredPosition.x == pos1)
            {
                Slide(true);
            }
            else if (content.anchoredPosition.x == pos2)
            {
                Slide(false);
            }
        }

        public void ScenarioDetailsButtonClicked()
        {
            if (CheckPlayable())
            {
                // On the first page, a scenario with a fixed team skips team selection. On the
                // second page, the button slides back.
                if (content.anchoredPosition.x == pos1)
                {
                    if (selectedScenarioListItem.Scenario.fixedTeam.Length > 0)
                    {
                        StartNewGame();
                    }
                    else
                    {
                        ToggleSlide();
                    }


                }

                else
                {
                    ToggleSlide();
                }
            }
        }

        public void Slide(bool left)
        {
            RuntimeManager.PlayOneShot(AudioManager.Instance.selectTabSound);
            // The slide and the width change last equally long. When they finish, the position is
            // set to the exact target so the pos1 and pos2 checks match, and only then is the
            // button relabelled.
            content.DOAnchorPosX(left ? pos2 : pos1, slideDuration);
            rectTransform.DOSizeDelta(new Vector2(left ? size2 : size1, rectTransform.sizeDelta.y), slideDuration)
                .OnComplete(() =>
                {
                    content.anchoredPosition = new Vector2(left ? pos2 : pos1, content.anchoredPosition.y);
                    UpdateScenarioDetailsButton();
                });
        }

        private void UpdateScenarioDetailsButton()
        {
            if (content.anchoredPosition.x == pos1)
            {
                scenarioDetailsButtonText.Key = selectedScenarioListItem.Scenario.fixedTeam.Length > 0 ? "StartGame" : "SelectScenario";
                // On the first page the button is disabled for a locked scenario. On the second
                // page it is always enabled and acts as a back button.
                scenarioDetailsButton.interactable = !selectedScenarioListItem.Locked;
            }
            else if (content.anchoredPosition.x == pos2)
            {
                scenarioDetailsButtonText.Key = "Return";
                scenarioDetailsButton.interactable = true;
            }
        }

        public void StartNewGame()
        {
            // Passes the scenario's index in CampaignManager's array, the fixed team if there is
            // one and otherwise the team chosen in the panel, and the scenario's seed.
            mainMenuController.NewGame(Utility.IndexOf(CampaignManager.Instance.scenarios, selectedScenarioListItem.Scenario),
                selectedScenarioListItem.Scenario.fixedTeam.Length > 0 ? selectedScenarioListItem.Scenario.fixedTeam : teamSelectionPanel.SelectedTeam, selectedScenarioListItem.Scenario.seed);
        }

        public void Update()
        {
            // Cancel closes the menu when there is no InteractionManager, or when UI interaction
            // is allowed and this object is not blocked.
            if (InteractionManager.Instance == null || (InteractionManager.Instance.UIInteractionPermitted && !InteractionManager.Instance.IsBlocked(gameObject)))
            {
                if (RebindableInput.GetKeyDown("Cancel"))
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private bool CheckPlayable()
        {
            if (GlobalControl.Instance.demo && !selectedScenarioListItem.Scenario.playableInDemo)
            {
                playFullVersionDialog.FadeIn();
                return false;
            }

            return true;
        }
    }
}

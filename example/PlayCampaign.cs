using System.Linq;
using Jalmeria.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>
        /// A campaign scenario from the title: the campaign menu opens, the scenario's list item is
        /// clicked, then the details button; without a fixed team the menu slides to the team
        /// panel, the first unlocked villagers are recruited and its start button clicked. False when the
        /// menu refuses (a locked scenario, or one not playable in the demo).
        /// </summary>
        public static bool NewScenario(int index)
        {
            CampaignNewGameMenu menu = Scenes.Find<CampaignNewGameMenu>();
            menu.gameObject.SetActive(true);
            Engine.PlayFrame();
            ScenarioListItem item = menu.scenarioList.GetComponentsInChildren<ScenarioListItem>()[index];
            item.OnPointerClick(new PointerEventData(null) { clickCount = 1 });
            // A locked scenario's item takes no click, and its details button stays off.
            if (!item.selectionArrow.gameObject.activeSelf || !menu.scenarioDetailsButton.interactable)
            {
                return false;
            }
            bool dialogOpen = menu.playFullVersionDialog.gameObject.activeSelf;
            menu.ScenarioDetailsButtonClicked();
            if (!dialogOpen && menu.playFullVersionDialog.gameObject.activeSelf)
            {
                return false;
            }
            if (item.Scenario.fixedTeam.Length == 0)
            {
                Engine.PlayUntil(() => menu.content.anchoredPosition.x == menu.pos2, 1000);
                TeamSelectionPanel team = menu.teamSelectionPanel;
                foreach (Village.Villager villager in CampaignManager.Instance.GetUnlockedVillagers().Take(team.teamSlots.Length))
                {
                    team.ToggleCharacterRecruited(villager);
                }
                team.startGameButton.OnPointerClick(new PointerEventData(null));
            }
            WaitForLevel();
            return true;
        }
    }
}

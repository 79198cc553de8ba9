/*
 * Pre-game team picker. UpdateContent runs on Start. It rebuilds one list item per campaign
 * villager with that villager's unlocked state, empties the recruited team and selects the first
 * item. Recruiting toggles an item in an ordered list that holds at most as many items as there
 * are team slots. Each toggle refreshes the item, the recruit button, the slots and the start
 * button. Slots show recruited villagers in the order they were recruited. The start button is
 * enabled only when every slot is filled, and SelectedTeam reads the villagers back from the
 * slots.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI
{
    public class TeamSelectionPanel : MonoBehaviour
    {
        public GameObject characterList;
        public CharacterListItem characterListItemPrefab;
        public CharacterDetails selectedCharacterDetails;
        public GameObject recruitButton;
        public Localization.LocalizedUIText recruitButtonText;
        public TeamSlot[] teamSlots;
        public UnityEngine.UI.Button startGameButton;
        public UnityEngine.UI.Text startGameButtonText;

        /// <summary>
        /// The item shown in the details panel. It is reset to null on each rebuild until the first
        /// item is selected.
        /// </summary>
        private CharacterListItem selectedCharacterItem;
        /// <summary>
        /// Order matters here: the item at index i fills team slot i.
        /// </summary>
        private System.Collections.Generic.List<CharacterListItem> recruitedCharacterListItems;

        private void Start()
        {
            UpdateContent();
        }

        public void UpdateContent()
        {
            selectedCharacterItem = null;
            // Rebuilding the list forgets all earlier recruits.
            recruitedCharacterListItems = new System.Collections.Generic.List<CharacterListItem>();

            System.Collections.Generic.List<bool> unlocked;
            // unlocked is read by the same index as villagers, so both lists must be the
            // same length.
            var villagers = CampaignManager.Instance.GetVillagers(out unlocked);

            Utility.RemoveAllChildren(characterList);
            CharacterListItem firstCharacterItem = null;
            for (int i = 0; i < villagers.Count; i++) {
                var item = Instantiate(characterListItemPrefab, characterList.transform, false);
                item.teamSelectionPanel = this;
                item.SetData(villagers[i], unlocked[i]);

                // The first item is remembered and selected only after the slots and the start
                // button have been refreshed.
                if (i == 0) firstCharacterItem = item;
            }

            UpdateTeamSlots();
            UpdateStartGameButton();

            SelectCharacter(firstCharacterItem);
        }

        public void SelectCharacter(CharacterListItem characterListItem)
        {
            // The previous item is deselected so only one item shows as selected.
            if (selectedCharacterItem != null)
                selectedCharacterItem.SetSelected(false);
            selectedCharacterItem = characterListItem;
            selectedCharacterItem.SetSelected(true);

            Jalmeria.Village.Villager villager = characterListItem.Villager;

            selectedCharacterDetails.SetData(villager);

            // The recruit button depends on whether the newly selected item is recruited.
            UpdateRecruitButton();
        }

        public void ToggleSelectedCharacterRecruited()
        {
            ToggleCharacterRecruited(selectedCharacterItem);
        }

        public void ToggleCharacterRecruited(Village.Villager villager)
        {
            ToggleCharacterRecruited(GetCharacterListItem(villager));
        }

        private CharacterListItem GetCharacterListItem(Village.Villager villager)
        {
            // Linear scan of the list's children. It returns the first item whose villager is the
            // same reference, or null.
            foreach (var item in characterList.GetComponentsInChildren<CharacterListItem>()) {
                if (item.Villager == villager)
                    return item;
            }
            return null;
        }

        public void ToggleCharacterRecruited(CharacterListItem characterListItem)
        {
            // Recruits the item if it isn't in the list yet, and dismisses it otherwise.
            bool recruit = !recruitedCharacterListItems.Contains(characterListItem);
            // Removing is always allowed, but adding only while there is room. Example: with 3
            // slots and 3 recruits, a fourth toggle is ignored and no sound plays.
            if ((!recruit) || (recruitedCharacterListItems.Count < teamSlots.Length)) {
                if (recruit) {
                    recruitedCharacterListItems.Add(characterListItem);
                } else {
                    recruitedCharacterListItems.Remove(characterListItem);
                }

                characterListItem.SetRecruited(recruit);

                // The recruit button reflects only the selected item, so it is refreshed only when
                // that item changed.
                if (characterListItem == selectedCharacterItem)
                    UpdateRecruitButton();

                UpdateTeamSlots();

                UpdateStartGameButton();

                FMODUnity.RuntimeManager.PlayOneShot(Audio.AudioManager.Instance.teamMemberSelectSound);
            }
        }

        private void UpdateRecruitButton()
        {
            // Shown when the team has room, or when the selected item is recruited so it can be
            // cancelled. It is hidden for an unrecruited selection once the team is full.
            recruitButton.gameObject.SetActive((recruitedCharacterListItems.Count < teamSlots.Length) || recruitedCharacterListItems.Contains(selectedCharacterItem));
            recruitButtonText.Key = recruitedCharacterListItems.Contains(selectedCharacterItem) ? "Cancel" : "Recruit";
        }

        private void UpdateTeamSlots()
        {
            for (int i = 0; i < teamSlots.Length; i++) {
                // Example: 2 recruits with 4 slots fill slots 0 and 1 and empty slots 2 and 3.
                // Dismissing a middle recruit shifts the later ones down one slot.
                teamSlots[i].SetData((recruitedCharacterListItems.Count > i) ? recruitedCharacterListItems[i].Villager : null);
            }
        }

        private void UpdateStartGameButton()
        {
            startGameButton.interactable = (recruitedCharacterListItems.Count == teamSlots.Length);
            // Example: 2 recruited out of 4 slots turns the count template into its text with
            // %current% set to 2 and %max% set to 4.
            startGameButtonText.text = (recruitedCharacterListItems.Count == teamSlots.Length) ?
                Localization.LocalizationManager.Instance.GetTranslation("StartGame") :
                Localization.LocalizationManager.Instance.GetTranslation("RecruitedTeamMemberCount").Replace("%current%", recruitedCharacterListItems.Count.ToString()).Replace("%max%", teamSlots.Length.ToString());
        }

        public Village.Villager[] SelectedTeam
        {
            get {
                // Builds a new array on each read, in slot order. Empty slots give null entries.
                Village.Villager[] team = new Village.Villager[teamSlots.Length];
                for (int i = 0; i < team.Length; i++) {
                    team[i] = teamSlots[i].Villager;
                }
                return team;
            }
        }
    }
}

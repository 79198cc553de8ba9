/*
 * Click handling for a character list entry. A click on an unlocked villager selects it in the
 * team panel, and a double click also toggles whether the villager is recruited.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI
{
    public class CharacterListItemButton : MonoBehaviour, IPointerClickHandler
    {
        private CharacterListItem characterListItem;

        private void Start()
        {
            characterListItem = GetComponentInParent<CharacterListItem>();
        }

        public void OnClick()
        {
            characterListItem.teamSelectionPanel.SelectCharacter(characterListItem);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(characterListItem.Unlocked)
            {
                OnClick();

                // The second click of a double click selects the villager again before toggling
                // recruitment.
                if (eventData.clickCount == 2)
                {
                    characterListItem.teamSelectionPanel.ToggleCharacterRecruited(characterListItem);
                }
            }
        }
    }
}

/*
 * One slot of the selected team. SetData shows or hides the villager's name and portrait and
 * switches between the empty and occupied backgrounds. While enabled, the slot rewrites the name
 * whenever the language changes. A double click on an occupied slot asks the panel to toggle that
 * villager's recruitment, which removes the villager from the team when the panel filled the slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI
{
    public class TeamSlot : MonoBehaviour, IPointerClickHandler
    {
        public UnityEngine.UI.Text nameText;
        public UnityEngine.UI.Image portrait;
        public UnityEngine.UI.Image background;
        public Sprite emptyBackground;
        public Sprite occupiedBackground;
        public TeamSelectionPanel teamSelectionPanel;

        private Village.Villager villager;

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable limits language updates to enabled
            // slots. LocalizationManager.Instance must already exist when the slot is enabled.
            Localization.LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            Localization.LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }

        public void SetData(Village.Villager villager)
        {
            this.villager = villager;

            nameText.gameObject.SetActive(villager != null);
            portrait.gameObject.SetActive(villager != null);
            if (villager != null)
                portrait.sprite = villager.portraitCircle;
            background.sprite = (villager == null) ? emptyBackground : occupiedBackground;

            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // An empty slot keeps its old text, but SetData has hidden that object.
            if (villager != null) {
                nameText.text = Utility.GetVillagerDisplayName(villager);
            }
        }

        public Village.Villager Villager
        {
            get { return villager; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click count of 2 means the second click of a double click. Single clicks do
            // nothing.
            if ((eventData.clickCount == 2) && (villager != null))
                teamSelectionPanel.ToggleCharacterRecruited(villager);
        }
    }
}

/*
 * One scenario entry in the campaign list. SetData stores the scenario, its saved progress and
 * whether it is locked, and resets hover and selection. Every state change then goes through
 * UpdateState, which sets all visuals from the locked, cleared, hovered and selected flags. A
 * click on an unlocked entry selects it in the campaign menu, and a double click also presses the
 * menu's details button.
 */
using FMODUnity;
using Jalmeria.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class ScenarioListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public Image parchmentIcon;
        public Sprite defaultParchmentSprite;
        public Sprite selectedParchmentSprite;
        public Sprite lockedParchmentSprite;
        public GameObject noParchmentIcon;
        public Image lineAboveText;
        public Localization.LocalizedUIText nameLocalizedText;
        public Text nameText;
        public Color clearedColor;
        public Color defaultColor;
        public Color selectedColor;
        public Image characterPortrait;
        public Image checkmark;
        public Image characterPortraitBg;
        public Sprite defaultPortraitBg;
        public Sprite selectedPortraitBg;
        public Sprite clearedPortraitBg;
        public UnityEngine.Material defaultMaterial;
        public UnityEngine.Material lockedMaterial;
        public Image selectionBackground;
        public Image selectionArrow;
        public CampaignNewGameMenu campaignMenu;

        private Scenario scenario;
        private Save.ScenarioData data;
        private bool selected;
        private bool hovered;
        private bool locked;

        public void SetData(Scenario scenario, Save.ScenarioData data, bool locked)
        {
            this.scenario = scenario;
            this.data = data;
            this.locked = locked;

            // A locked scenario shows a fixed placeholder key instead of its name.
            nameLocalizedText.Key = locked ? "PlantConditionUnkown" : Localization.LocalizationManager.Instance.GetKey(scenario.name, Localization.LocalizationManager.TranslationCateg.ScenarioName);
            characterPortrait.sprite = scenario.unlockedVillager.portraitCircle;

            UnityEngine.Material mat = locked ? lockedMaterial : defaultMaterial;
            this.characterPortrait.material = mat;
            this.characterPortraitBg.material = mat;

            selected = false;
            hovered = false;
            UpdateState();
        }

        public void SetSelected(bool selected)
        {
            this.selected = selected;
            UpdateState();
        }

        private void UpdateState()
        {
            parchmentIcon.gameObject.SetActive(!data.cleared);
            // Locked takes priority over hover and selection for the parchment sprite. Cleared
            // takes priority over hover and selection for the text colour and portrait background.
            // Example: a cleared, locked, hovered entry hides the parchment, shows the checkmark
            // and cleared colours, and gets no selection background.
            parchmentIcon.sprite = locked ? lockedParchmentSprite : ((hovered || selected) ? selectedParchmentSprite : defaultParchmentSprite);
            noParchmentIcon.gameObject.SetActive(data.cleared);
            lineAboveText.gameObject.SetActive(false);
            nameText.color = data.cleared ? clearedColor : ((hovered || selected) ? selectedColor : defaultColor);
            characterPortraitBg.sprite = data.cleared ? clearedPortraitBg : ((hovered || selected) ? selectedPortraitBg : defaultPortraitBg);
            checkmark.gameObject.SetActive(data.cleared);
            // A locked entry never shows the selection background, even while hovered. The arrow
            // depends on selection alone.
            selectionBackground.gameObject.SetActive(!locked && (selected || hovered));
            selectionArrow.gameObject.SetActive(selected);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            RuntimeManager.PlayOneShot(AudioManager.Instance.mouseOverSound);
            hovered = true;
            UpdateState();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovered = false;
            UpdateState();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(!locked)
            {
                // The sound plays only when the selection actually changes, so clicking the
                // current entry again is silent.
                if(!selected)
                {
                    RuntimeManager.PlayOneShot(AudioManager.Instance.villagerSelectedSound);
                }

                // Selection happens before the double-click check, so the details button acts on
                // this scenario.
                campaignMenu.SelectScenarioListItem(this);

                if (eventData.clickCount == 2)
                {
                    campaignMenu.ScenarioDetailsButtonClicked();
                }
            }
        }

        public Scenario Scenario
        {
            get { return scenario; }
        }

        public Save.ScenarioData ScenarioData
        {
            get { return data; }
        }

        public bool Locked
        {
            get { return locked; }
        }
    }
}

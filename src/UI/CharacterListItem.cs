/*
 * One villager entry in the team selection list, with locked, selected and recruited looks.
 * SetData applies the locked material and lock icon, then resets the entry to unselected and not
 * recruited. SetSelected shows the arrow and disables the button, and SetRecruited swaps the
 * background sprites. CharacterListItemButton uses teamSelectionPanel to report clicks.
 */
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class CharacterListItem : MonoBehaviour
    {
        public Image background;
        public Sprite defaultBackground;
        public Sprite whiteBackground;
        public Sprite yellowBackground;
        public Button button;
        public Image arrow;
        public Image portrait;
        public UnityEngine.Material defaultMaterial;
        public UnityEngine.Material lockedMaterial;
        public Image lockIcon;
        public TeamSelectionPanel teamSelectionPanel;

        private bool unlocked;
        private Villager villager;

        public void SetData(Villager villager, bool unlocked)
        {
            this.villager = villager;
            this.unlocked = unlocked;
            this.portrait.sprite = villager.portraitCircle;

            // Portrait and background share one material, so both switch together between the
            // unlocked and locked look.
            UnityEngine.Material mat = unlocked ? defaultMaterial : lockedMaterial;
            this.portrait.material = mat;
            this.background.material = mat;

            this.lockIcon.gameObject.SetActive(!unlocked);

            SetSelected(false);
            SetRecruited(false);
        }

        public void SetSelected(bool selected)
        {
            this.arrow.gameObject.SetActive(selected);
            // A selected or locked entry is not interactable. This is why SetRecruited also gives
            // the disabled sprite the recruited colour, so a selected recruit still shows yellow.
            this.button.interactable = !selected && unlocked;
        }

        public void SetRecruited(bool recruited)
        {
            // Pressed sprite when selected looks like being selected both when hovering or selecting
            SpriteState spriteState = new SpriteState();
            spriteState.pressedSprite = whiteBackground;
            spriteState.highlightedSprite = whiteBackground;
            spriteState.disabledSprite = recruited ? yellowBackground : whiteBackground;
            this.button.spriteState = spriteState;
            this.background.sprite = recruited ? yellowBackground : defaultBackground;
        }

        public Villager Villager
        {
            get
            {
                return villager;
            }
        }

        public bool Unlocked
        {
            get
            {
                return unlocked;
            }
        }
    }
}

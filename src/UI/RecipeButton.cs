/*
 * Base for recipe buttons that picks a background sprite from two flags: selected takes
 * precedence, otherwise the sprite shows whether requirements are met. SetSelected refreshes at
 * once. The write-only RequirementsMet does not, so subclasses call UpdateBackground after setting
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public abstract class RecipeButton : MonoBehaviour
    {
        public Image backgroundImage;
        public Sprite selectedBg;
        public Sprite requirementsMetBg;
        public Sprite requirementsNotMetBg;

        private bool selected;
        private bool requirementsMet;

        public bool RequirementsMet
        {
            set { requirementsMet = value; }
        }

        public void SetSelected(bool selected)
        {
            this.selected = selected;
            UpdateBackground();

        }

        protected virtual void UpdateBackground()
        {
            backgroundImage.sprite = selected ? selectedBg : requirementsMet ? requirementsMetBg : requirementsNotMetBg;
        }
    }
}

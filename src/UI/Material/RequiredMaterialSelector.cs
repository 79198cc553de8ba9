using System;
using System.Collections.Generic;
using Jalmeria.Recipe;
using UnityEngine;

namespace Jalmeria.UI.Material
{
    /// <summary>
    /// Chooses which candidate item satisfies one material requirement: the frame shows the chosen
    /// candidate and the previous and next buttons step through the others.
    /// </summary>
    public class RequiredMaterialSelector : MonoBehaviour
    {
        public RequiredMaterialFrame frame;
        /// <summary>
        /// Buttons whose onClick call SelectPrevious and SelectNext; hidden with a single candidate.
        /// </summary>
        public GameObject previousButton;
        public GameObject nextButton;

        /// <summary>
        /// Position of the requirement in its recipe, set by the tab that lists the selectors.
        /// </summary>
        [NonSerialized]
        public int index;

        /// <summary>
        /// Raised when the player picks another candidate, not by SetData.
        /// </summary>
        public event Action<RequiredMaterialSelector> SelectionChangeListeners;

        private List<AvailableItemInfo> availableItems;
        private int requiredQuantity;
        private bool linkToCraftRecipe;
        private int selectedIndex;

        /// <summary>
        /// Starts on the first candidate whose stock covers the quantity, else on the first one.
        /// linkToCraftRecipe is passed on to the frame.
        /// </summary>
        public void SetData(List<AvailableItemInfo> availableItems, int requiredQuantity, bool linkToCraftRecipe = false)
        {
            this.availableItems = availableItems;
            this.requiredQuantity = requiredQuantity;
            this.linkToCraftRecipe = linkToCraftRecipe;
            selectedIndex = Mathf.Max(0, availableItems.FindIndex(info => info.quantity >= requiredQuantity));
            previousButton.SetActive(availableItems.Count > 1);
            nextButton.SetActive(availableItems.Count > 1);
            UpdateFrame();
        }

        public RequiredMaterialFrame GetSelectedFrame()
        {
            return frame;
        }

        /// <summary>
        /// Both directions wrap around the candidate list.
        /// </summary>
        public void SelectNext()
        {
            Select(selectedIndex + 1);
        }

        public void SelectPrevious()
        {
            Select(selectedIndex - 1);
        }

        private void Select(int newIndex)
        {
            selectedIndex = (newIndex + availableItems.Count) % availableItems.Count;
            UpdateFrame();
            if (SelectionChangeListeners != null)
            {
                SelectionChangeListeners(this);
            }
        }

        private void UpdateFrame()
        {
            frame.SetData(availableItems[selectedIndex], requiredQuantity, linkToCraftRecipe);
        }
    }
}

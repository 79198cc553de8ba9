/*
 * Marks the selected button of a group by making it non-interactable. A click re-enables the
 * previous selection, disables the new one and then raises onSelectionChange, so listeners already
 * see the updated selectedButton.
 */
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class ToggleButtonGroup : MonoBehaviour
	{
        public Button selectedButton;
        public UnityEvent onSelectionChange;

        private void Awake()
        {
            // A selection assigned in the inspector starts disabled like any later one.
            if(selectedButton != null)
            {
                selectedButton.interactable = false;
            }
        }

        public void OnClick(Button button)
        {
            if(selectedButton != null)
            {
                selectedButton.interactable = true;
            }
            selectedButton = button;
            selectedButton.interactable = false;
            onSelectionChange.Invoke();
        }
	}
}

// Stand-in for Unity's Selectable, SpriteState, Button, Slider and InputField (UnityEngine.UI): controls that hold their values and raise their events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The sprites a Selectable shows in its states.
    /// </summary>
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    /// <summary>
    /// A control the user can work, unless it is not interactable.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
    }

    /// <summary>
    /// Raises onClick on a left click while interactable, active and enabled.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// The click event.
        /// </summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// A value between minValue and maxValue (whole when wholeNumbers); onValueChanged is raised when it changes.
    /// </summary>
    public class Slider : Selectable
    {
        /// <summary>
        /// The value change event.
        /// </summary>
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min;
        private float max = 1f;
        private bool whole;
        private float current;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => min;
            set
            {
                min = value;
                Set(current);
            }
        }

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                Set(current);
            }
        }

        public bool wholeNumbers
        {
            get => whole;
            set
            {
                whole = value;
                Set(current);
            }
        }

        public float value
        {
            get => current;
            set => Set(value);
        }

        private void Set(float input)
        {
            float next = Mathf.Clamp(input, min, max);
            if (whole)
            {
                next = Mathf.Round(next);
            }
            if (next != current)
            {
                current = next;
                onValueChanged.Invoke(current);
            }
        }
    }

    /// <summary>
    /// A text box holding what the user typed.
    /// </summary>
    public class InputField : Selectable
    {
        public string text = "";
    }
}

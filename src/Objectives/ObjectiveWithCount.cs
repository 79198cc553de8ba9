/*
 * Base for objectives reached when a measured value hits goalValue; subclasses supply
 * GetCurrentValue and call CheckCompleted from their event handlers, and ObjectiveManager also
 * calls it when revealing one.
 */
using UnityEngine;
using Jalmeria.Localization;
namespace Jalmeria.Objectives {
    public abstract class ObjectiveWithCount : Objective
    {
        public int goalValue;

        public abstract int GetCurrentValue();

        public override string GetText()
        {
            // A goal of 1 shows only the base text, with no counter.
            if(goalValue == 1)
            {
                return base.GetText();
            }
            else
            {
                // Once completed the goal is shown as the current value, so a value of 12 against
                // a goal of 10 displays 10.
                return base.GetText() + " " + LocalizationManager.Instance.GetTranslation("ObjectiveCountValues").Replace("%currentValue%", (Completed? goalValue : GetCurrentValue()).ToString()).Replace("%goalValue%", goalValue.ToString());
            }
        }

        /// <summary>
        /// Listeners are told first so the UI refreshes even when the goal is not reached;
        /// completion is only ever set, never cleared here.
        /// </summary>
        public void CheckCompleted()
        {
            if(onInfoChange != null)
            {
                onInfoChange();
            }

            // Reaching the goal counts, e.g. 10 against a goal of 10 completes.
            if (GetCurrentValue() >= goalValue)
            {
                Completed = true;
            }
        }
    }
}

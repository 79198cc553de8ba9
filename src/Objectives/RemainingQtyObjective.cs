/*
 * Base for objectives completed when a remaining count reaches zero, with the count appended to
 * the text; ObjectiveManager does not refresh it on reveal, so its first check comes from the
 * events subscribed in Enable.
 */
using UnityEngine;
using Jalmeria.Localization;

namespace Jalmeria.Objectives {
    public abstract class RemainingQtyObjective : Objective
    {
        public abstract int GetCurrentValue();

        public override string GetText()
        {
            // The remaining count is recomputed on every text request.
            return base.GetText() + " " + LocalizationManager.Instance.GetTranslation("ObjectiveRemainingQty").Replace("%qty%", GetCurrentValue().ToString());
        }

        public void CheckCompleted()
        {
            if (onInfoChange != null)
            {
                onInfoChange();
            }

            // Only exactly zero completes it.
            if (GetCurrentValue() == 0)
            {
                Completed = true;
            }
        }
    }
}

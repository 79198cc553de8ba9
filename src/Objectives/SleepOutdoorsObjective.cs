/*
 * Objective completed when the village reports a villager sleeping outdoors on any turn after turn
 * 0.
 */
using UnityEngine;
using Jalmeria.Village;

namespace Jalmeria.Objectives {
    public class SleepOutdoorsObjective : Objective
    {
        public override void Enable()
        {
            Village.Village.Instance.onSleepOutdoors += OnSleepOutdoors;
        }

        public override void Disable()
        {
            Village.Village.Instance.onSleepOutdoors -= OnSleepOutdoors;
        }

        private void OnSleepOutdoors()
        {
            // Turn 0 is excluded so the starting night does not count.
            if (Village.Village.Instance.levelMap.calendar.turn > 0)
            {
                Completed = true;
            }
        }
    }
}

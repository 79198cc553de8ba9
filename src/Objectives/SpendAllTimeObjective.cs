/*
 * Objective completed when time spent brings the day's progress to exactly 1.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class SpendAllTimeObjective : Objective
    {
        public override void Enable()
        {
            Village.Village.Instance.onTimeSpent += OnTimeSpent;
        }

        public override void Disable()
        {
            Village.Village.Instance.onTimeSpent -= OnTimeSpent;
        }

        private void OnTimeSpent()
        {
            // Assigning false calls no listener, so partial progress just leaves it pending.
            Completed = Village.Village.Instance.GetDayTimeProgress() == 1;
        }
    }
}

/*
 * Objective completed at the start of a turn when some villager's summed health modifiers are
 * negative.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class HealthLostObjective : Objective
    {
        public override void Enable()
        {
            Village.Village.Instance.onNewTurn += OnNewTurn;
        }

        public override void Disable()
        {
            Village.Village.Instance.onNewTurn -= OnNewTurn;
        }

        private void OnNewTurn()
        {
            // Turn 0 is skipped, so the starting state never completes it.
            if(Village.Village.Instance.levelMap.calendar.turn > 0) {
                foreach (Village.Villager villager in Village.Village.Instance.Villagers)
                {
                    int sum = 0;
                    foreach (Village.VillagerModifier modifier in villager.modifiers)
                    {
                        sum += modifier.healthModifier;
                    }

                    // Each villager's modifiers are netted separately, e.g. +2 and -3 give -1 and
                    // complete, while +3 and -3 give 0 and do not; the first such villager ends
                    // the scan.
                    if (sum < 0)
                    {
                        Completed = true;
                        return;
                    }
                }
            }
        }
    }
}

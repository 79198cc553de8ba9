/*
 * Objective completed at the end of a turn if any villager has no dwelling.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class NoHouseOnTurnEndObjective : Objective
    {
        public override void Enable()
        {
            Village.Village.Instance.onEndTurn += OnEndTurn;
        }

        public override void Disable()
        {
            Village.Village.Instance.onEndTurn -= OnEndTurn;
        }

        private void OnEndTurn()
        {
            foreach (Village.Villager villager in Village.Village.Instance.Villagers)
            {
                // One homeless villager is enough; the scan stops there.
                if (Village.Village.Instance.GetDwelling(villager) == null)
                {
                    Completed = true;
                    return;
                }
            }
        }
    }
}

/*
 * Objective completed the first time the village raises its end-of-turn event while enabled, with
 * Enable and Disable managing the subscription.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class EndTurnObjective : Objective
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
            Completed = true;
        }
    }
}

/*
 * Completes on the first villager-death event. Enable and Disable subscribe and unsubscribe that
 * handler.
 */
using Jalmeria.Village;

namespace Jalmeria.Objectives
{
    public class DeadVillagerObjective : Objective
    {
        public override void Enable()
        {
            Jalmeria.Village.Village.Instance.onVillagerDeath += OnVillagerDeath;
        }

        public override void Disable()
        {
            Jalmeria.Village.Village.Instance.onVillagerDeath -= OnVillagerDeath;
        }

        void OnVillagerDeath()
        {
            Completed = true;
        }
    }
}

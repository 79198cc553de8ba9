/*
 * Completes on the first villager-assignment event. Enable and Disable must be called in pairs so
 * the handler doesn't linger.
 */
using Jalmeria.Village;

namespace Jalmeria.Objectives
{
    public class AssignVillagerObjective : Objective
    {
        public override void Enable()
        {
            Village.Village.Instance.onVillagerAssigned += OnVillagerAssigned;
        }

        public override void Disable()
        {
            Village.Village.Instance.onVillagerAssigned -= OnVillagerAssigned;
        }

        void OnVillagerAssigned()
        {
            Completed = true;
        }
    }
}

/*
 * Completes when a building finishes whose buildingProcess is the same reference as constProc.
 */
using Jalmeria.Building;

namespace Jalmeria.Objectives
{
    public class BuildingOfConstProcFinishedObjective : Objective
    {
        public ConstructiveProcess constProc;

        public override void Enable()
        {
            Village.Village.Instance.onBuildingConstructionFinished += OnBuildingConstructionFinished;
        }

        public override void Disable()
        {
            Village.Village.Instance.onBuildingConstructionFinished -= OnBuildingConstructionFinished;
        }

        /// <summary>
        /// Other finished buildings leave Completed unchanged.
        /// </summary>
        private void OnBuildingConstructionFinished(Building.Building building)
        {
            if (building.buildingProcess == constProc)
            {
                Completed = true;
            }
        }
    }
}

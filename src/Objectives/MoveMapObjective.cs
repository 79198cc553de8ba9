/*
 * Objective completed the first time the camera reports the map was moved by hand while the
 * objective is enabled.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class MoveMapObjective : Objective
    {
        public override void Enable()
        {
            MainCamera.Instance.onMapManuallyMoved += OnMapManuallyMoved;
        }

        public override void Disable()
        {
            MainCamera.Instance.onMapManuallyMoved -= OnMapManuallyMoved;
        }

        private void OnMapManuallyMoved()
        {
            Completed = true;
        }
    }
}

/*
 * Objective completed the first time the main camera raises its zoom event while enabled; Enable
 * and Disable attach and detach that single handler.
 */
using UnityEngine;

namespace Jalmeria.Objectives {
    public class DezoomObjective : Objective
    {
        public override void Enable()
        {
            MainCamera.Instance.onZoom += OnDezoom;
        }

        public override void Disable()
        {
            MainCamera.Instance.onZoom -= OnDezoom;
        }

        private void OnDezoom()
        {
            Completed = true;
        }
    }
}

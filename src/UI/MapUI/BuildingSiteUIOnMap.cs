using DG.Tweening;
using UnityEngine;

namespace Jalmeria.UI.MapUI
{
    /// <summary>
    /// Progress bar over a building site: the bar's x scale is the share of build time spent.
    /// </summary>
    public class BuildingSiteUIOnMap : UIOnMap
    {
        public Transform bar;

        public void UpdateBar(bool animate, float duration)
        {
            float progress = building.requiredBuildTime == 0 ? 1f : Mathf.Clamp01((float)building.spentBuildTime / building.requiredBuildTime);
            if (animate)
            {
                DOTween.To(() => bar.localScale.x, SetBarScale, progress, duration);
            }
            else
            {
                SetBarScale(progress);
            }
        }

        private void SetBarScale(float scale)
        {
            bar.localScale = new Vector3(scale, bar.localScale.y, bar.localScale.z);
        }
    }
}

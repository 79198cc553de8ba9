using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria
{
    /// <summary>
    /// Screen shown while a scene loads; its bar fills from 0 to 1.
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        public Image progressBar;

        public void SetProgress(float progress)
        {
            progressBar.fillAmount = progress;
        }
    }
}

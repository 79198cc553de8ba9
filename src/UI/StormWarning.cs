/*
 * Turns the warning's flickering background on or off by activating or deactivating its
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class StormWarning : MonoBehaviour
    {
        public Image flickeringBackground;
        public int minDistanceToFlicker;

        public void SetFlickering(bool flickering)
        {
            flickeringBackground.gameObject.SetActive(flickering);
        }
    }
}

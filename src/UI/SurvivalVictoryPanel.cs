/*
 * Each time the panel is enabled, it starts its fade animation and, after expandDelay, tweens a
 * layout element's preferred size to expandEndValue with a sine ease.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Jalmeria.UI
{
    public class SurvivalVictoryPanel : MonoBehaviour
    {
        public FadeAnim fadeAnim;
        public LayoutElement elementToExpand;
        public float expandDuration;
        public float expandDelay;
        public Vector2 expandEndValue;

        void OnEnable()
        {
            fadeAnim.StartAnim();
            elementToExpand.DOPreferredSize(expandEndValue, expandDuration).SetDelay(expandDelay).SetEase(Ease.InOutSine);
        }
    }
}

/*
 * Animates a progress bar by widening a Mask from zero to its parent's width. The child image is
 * first set to that full width, so it is revealed rather than stretched. When the fill tween
 * completes, the filled listeners fire, the image fades to transparent, and then the ended
 * listeners fire. Start caches the Mask and the first child's Image, so StartAnim must not run
 * before Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class ProgressBarAnim : MonoBehaviour
    {
        public delegate void AnimationEnded();
        public delegate void AnimationFilled();

        public AnimationEnded animationEndedListeners;
        public AnimationFilled animationFilledListeners;

        private Mask mask;
        private Image image;

        public float defaultFillDuration = 2f;
        public float fadeDuration = 0.5f;

        void Start()
        {
            mask = GetComponent<Mask>();
            image = transform.GetChild(0).GetComponent<Image>();
        }

        public void OnAnimationFilled()
        {
            if (animationFilledListeners != null)
            {
                animationFilledListeners();
            }
            image.DOFade(0, fadeDuration).SetEase(Ease.InCirc).
                OnComplete(OnAnimationEnd);
        }

        public void OnAnimationEnd()
        {
            if (animationEndedListeners != null)
            {
                animationEndedListeners();
            }
        }

        public Tweener StartAnim()
        {
            return StartAnim(defaultFillDuration);
        }

        public Tweener StartAnim(float duration)
        {
            // Collapsing the mask to zero width makes the linear tween uncover the image over the
            // given duration. Alpha is reset because a previous run left the image faded out.
            image.rectTransform.sizeDelta = new Vector2(((RectTransform)mask.transform.parent).sizeDelta.x, image.rectTransform.sizeDelta.y);
            mask.rectTransform.sizeDelta = new Vector2(0, mask.rectTransform.sizeDelta.y);
            image.color = Utility.ChangeAlpha(image.color, 1);
            return mask.rectTransform.DOSizeDelta(TargetSizeDelta, duration).SetEase(Ease.Linear).OnComplete(OnAnimationFilled);
        }

        Vector2 TargetSizeDelta
        {
            get { return new Vector2(((RectTransform)transform.parent).sizeDelta.x, mask.rectTransform.sizeDelta.y); }
        }
    }
}

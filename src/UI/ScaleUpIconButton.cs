/*
 * Scales an image up to scale on pointer enter and back to 1 on exit, each over duration seconds
 * with an elastic ease.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace Jalmeria.UI
{
	public class ScaleUpIconButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public Image scaledImage;
		public float scale = 1.2f;
		public float duration = 0.3f;

		private Tweener currentTween;

		public void OnPointerEnter(PointerEventData eventData)
		{
			SetCurrentTween(scaledImage.transform.DOScale(scale, duration).SetEase(Ease.OutElastic));
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SetCurrentTween(scaledImage.transform.DOScale(1, duration).SetEase(Ease.OutElastic));
		}

		/// <summary>
		/// A still-playing previous tween is killed first, so an enter tween and an exit tween do
		/// not drive the same transform at once.
		/// </summary>
		private void SetCurrentTween(Tweener tween)
		{
			if (currentTween != null && currentTween.IsPlaying())
			{
				currentTween.Kill();
			}
			currentTween = tween;
		}
	}
}

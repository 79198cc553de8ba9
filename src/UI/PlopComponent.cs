/*
 * On pointer enter, the image grows to scale over 0.3 seconds with an elastic ease, and on pointer
 * exit it returns to scale 1 the same way.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class PlopComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public Image imageToPlop;
		public float scale = 1.15f;

		public void OnPointerEnter(PointerEventData eventData)
		{
			imageToPlop.transform.DOScale(scale, 0.3f).SetEase(Ease.OutElastic);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			imageToPlop.transform.DOScale(1, 0.3f).SetEase(Ease.OutElastic);
		}
	}
}

/*
 * Spins a wheel image on hover. The Menu input toggles the escape menu: a press closes the menu
 * through its FadingUI when it is open, and otherwise clicks this button if UI interaction is
 * allowed.
 */
using DG.Tweening;
using Jalmeria;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class EscMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image wheel;
        public float duration;
        public float rotation;
        public bool allowOpening = true;
        public GameObject escMenu;

        public void OnPointerEnter(PointerEventData eventData)
        {
            wheel.transform.DORotate(new Vector3(0f, 0f, rotation), duration)
                .SetEase(Ease.InOutSine);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            wheel.transform.DORotate(new Vector3(0f, 0f, 0f), duration)
                .SetEase(Ease.InOutSine);
        }
        private void Update()
        {
            if (RebindableInput.GetKeyDown("Menu") && allowOpening)
            {
                // Closing is checked before the interaction guards below, so it is not blocked by
                // them.
                if (escMenu.gameObject.activeSelf)
                {
                    escMenu.GetComponent<FadingUI>().FadeOut();
                    return;
                }
                if (!InteractionManager.Instance.UIInteractionPermitted || InteractionManager.Instance.EnabledInteractionBlockerCount != 0 || UIManager.Instance.cancelPressedThisFrame)
                {
                    return;
                }
                // Opening runs whatever listeners the Button's onClick holds.
                GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}

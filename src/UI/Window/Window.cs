/*
 * Shows and hides its own GameObject through open, close and toggle calls, and each frame closes
 * itself on its shortcut or Cancel key when UI interaction is permitted and allowClose holds.
 * Disabling passes the GameObject to Utility.HideToolTips.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalmeria.UI.Window
{
    public class Window : MonoBehaviour
    {
        public string shortcut;
        protected bool allowCloseOnCancel = true;
        protected bool allowClose = true;

        public void ToggleWindow()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }

        public void OpenWindow()
        {
            gameObject.SetActive(true);
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        public virtual void Update()
        {
            if (InteractionManager.Instance.UIInteractionPermitted && allowClose)
            {
                // An empty shortcut skips the shortcut test, so the window then closes only on
                // Cancel, and only while allowCloseOnCancel is set.
                if ((shortcut != string.Empty && RebindableInput.GetKeyDown(shortcut)) || (allowCloseOnCancel && RebindableInput.GetKeyDown("Cancel")))
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public virtual void OnDisable()
        {
            Utility.HideToolTips(gameObject);
        }
    }
}

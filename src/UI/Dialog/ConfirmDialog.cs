/*
 * Yes/no dialog. Open sets the localized message, stores the two callbacks, fades the dialog in
 * and starts listening for the Confirm and Cancel keys. OnConfirm and OnCancel stop listening and
 * run their callback if one was given, but they don't fade out. The keyboard path in Update
 * therefore fades out itself after calling them.
 */
using UnityEngine;

namespace Jalmeria.UI.Dialog
{
    public class ConfirmDialog : MonoBehaviour
    {
        public Localization.LocalizedUIText messageText;

        private AnswerCallback confirmCallback;
        private AnswerCallback cancelCallback;

        /// <summary>
        /// Keeps a key press from firing callbacks while the dialog is closed. Either answer clears
        /// it.
        /// </summary>
        private bool listenForKeyboard;

        public void Open(string messageKey, AnswerCallback confirmCallback, AnswerCallback cancelCallback = null)
        {
            messageText.Key = messageKey;
            this.confirmCallback = confirmCallback;
            this.cancelCallback = cancelCallback;

            GetComponent<FadingUI>().FadeIn();
            listenForKeyboard = true;
        }

        public void OnConfirm()
        {
            listenForKeyboard = false;
            if (confirmCallback != null)
                confirmCallback();
        }

        public void OnCancel()
        {
            listenForKeyboard = false;
            if (cancelCallback != null)
                cancelCallback();
        }

        private void Update()
        {
            if (listenForKeyboard) {
                // Confirm is checked first, so if both keys go down in the same frame, only
                // confirm runs.
                if (RebindableInput.GetKeyDown("Confirm")) {
                    OnConfirm();
                    GetComponent<FadingUI>().FadeOut();
                } else if (RebindableInput.GetKeyDown("Cancel")) {
                    OnCancel();
                    GetComponent<FadingUI>().FadeOut();
                }
            }
        }

        public delegate void AnswerCallback();
    }
}

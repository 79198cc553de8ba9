/*
 * One-button notice. Open sets the message, stores an optional callback, fades the dialog in and
 * starts listening for keys. Close can come from a button or from either the Confirm or the Cancel
 * key. It stops listening, runs the callback if one was given, and fades the dialog out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Dialog
{
    public class InfoDialog : MonoBehaviour
    {
        public Localization.LocalizedUIText messageText;

        private bool listenForKeyboard;
        private AnswerCallback callback;

        public void Open(string messageKey, AnswerCallback callback = null)
        {
            messageText.Key = messageKey;
            this.callback = callback;
            GetComponent<FadingUI>().FadeIn();
            listenForKeyboard = true;
        }

        public void Close()
        {
            // Cleared first, so key presses in later frames are ignored once closing has begun.
            listenForKeyboard = false;
            if (callback != null)
                callback();
            GetComponent<FadingUI>().FadeOut();
        }

        private void Update()
        {
            if (listenForKeyboard) {
                if (RebindableInput.GetKeyDown("Confirm") || RebindableInput.GetKeyDown("Cancel")) {
                    Close();
                }
            }
        }

        public delegate void AnswerCallback();
    }
}

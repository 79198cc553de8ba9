/*
 * Error dialog that shows a localized message plus untranslated stack-trace text. Open fades it in
 * and OnClose fades it out. It has no keyboard handling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Dialog
{
    public class ErrorDialog : MonoBehaviour
    {
        public Localization.LocalizedUIText messageText;
        public Text stackTraceText;

        public void Open(string messageKey, string stackTrace)
        {
            messageText.Key = messageKey;
            stackTraceText.text = stackTrace;
            GetComponent<FadingUI>().FadeIn();
        }

        public void OnSendReport()
        {

        }

        public void OnClose()
        {
            GetComponent<FadingUI>().FadeOut();
        }

    }
}

using System;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Options
{
    /// <summary>
    /// Key bindings part of the options: one line per input with its key. Clicking a line waits
    /// for the next key pressed and binds it to that input.
    /// </summary>
    public class RebindingMenu : MonoBehaviour
    {
        private const string WAITING_FOR_KEY_TEXT = "...";

        /// <summary>
        /// Each line also carries a Button.
        /// </summary>
        public UsefulKeyPanel keyLinePrefab;
        public Transform keyLinesContainer;

        private string waitingInputName;
        private UsefulKeyPanel waitingLine;

        /// <summary>
        /// True from the click on a line until a key is pressed.
        /// </summary>
        public bool IsWaitingForKey
        {
            get { return waitingInputName != null; }
        }

        private void Start()
        {
            foreach (RebindableKey key in RebindableData.Instance.GetCurrentKeys())
            {
                string inputName = key.inputName;
                UsefulKeyPanel line = Instantiate(keyLinePrefab, keyLinesContainer, false);
                line.SetData(inputName);
                line.GetComponent<Button>().onClick.AddListener(() => WaitForKey(inputName, line));
            }
        }

        private void OnDisable()
        {
            StopWaiting();
        }

        private void WaitForKey(string inputName, UsefulKeyPanel line)
        {
            StopWaiting();
            waitingInputName = inputName;
            waitingLine = line;
            line.keyText.text = WAITING_FOR_KEY_TEXT;
        }

        /// <summary>
        /// Mouse buttons are not bound: the click that started the wait must not be taken as the key.
        /// Binding after every Update keeps the key's other uses (Cancel closing the options) off
        /// in that frame, since they still see IsWaitingForKey.
        /// </summary>
        private void LateUpdate()
        {
            if (IsWaitingForKey)
            {
                foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                {
                    if (key != KeyCode.None && !key.ToString().StartsWith("Mouse") && Input.GetKeyDown(key))
                    {
                        RebindableData.Instance.SetKey(waitingInputName, key);
                        StopWaiting();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The waiting line shows its input's key again.
        /// </summary>
        private void StopWaiting()
        {
            if (waitingLine != null)
            {
                waitingLine.SetData(waitingInputName);
            }
            waitingInputName = null;
            waitingLine = null;
        }

        /// <summary>
        /// Name of the key bound to the input, as shown to the player.
        /// </summary>
        public string GetRebindKeyName(string inputName)
        {
            foreach (RebindableKey key in RebindableData.Instance.GetCurrentKeys())
            {
                if (key.inputName == inputName)
                {
                    return key.input.ToString();
                }
            }
            return string.Empty;
        }
    }
}

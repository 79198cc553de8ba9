using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.Localization
{
    /// <summary>
    /// Shows the translation of its key in the Text on the same GameObject, and refreshes it when
    /// the key or the language changes.
    /// </summary>
    public class LocalizedUIText : MonoBehaviour
    {
        public string key = string.Empty;

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                UpdateText();
            }
        }

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateText;
            UpdateText();
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateText;
        }

        private void UpdateText()
        {
            GetComponent<Text>().text = LocalizationManager.Instance.GetTranslation(key);
        }
    }
}

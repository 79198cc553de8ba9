/*
 * Shows one input action together with its currently bound key. SetData stores the input name and
 * fills both texts. The action text puts the input's translated name into the UsefulKeyText
 * template and is rebuilt on language changes while the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;

namespace Jalmeria.UI.TitleScreen
{
  public class UsefulKeyPanel : MonoBehaviour
  {
    public Text actionText;
    public Text keyText;

    private string inputName;

    void OnEnable()
    {
      LocalizationManager.Instance.onLanguageChanged += UpdateTexts;
    }

    void OnDisable()
    {
      LocalizationManager.Instance.onLanguageChanged -= UpdateTexts;
    }

    void UpdateTexts()
    {
      actionText.text = LocalizationManager.Instance.GetTranslation(
        "UsefulKeyText").Replace(
          "%action%", LocalizationManager.Instance.GetTranslation(
            inputName, LocalizationManager.TranslationCateg.Key));

      // Throws if no current binding has this input name, since the lookup then returns null.
      keyText.text = GetRebindableKeyByInputName(inputName).input.ToString();
    }

    public void SetData(string inputName)
    {
      this.inputName = inputName;

      UpdateTexts();
    }

    /// <summary>
    /// Linear search of the current bindings; the first exact name match wins, and null is returned
    /// if there is none.
    /// </summary>
    private RebindableKey GetRebindableKeyByInputName(string inputName)
    {
      List<RebindableKey> keys = RebindableData.Instance.GetCurrentKeys();

      foreach(RebindableKey currentKey in keys)
      {
        if(currentKey.inputName == inputName)
        {
          return currentKey;
        }
      }

      return null;
    }
  }
}

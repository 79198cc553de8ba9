/*
 * Displays the game version, inserted into a localized template and uppercased. It is refreshed
 * whenever the language changes.
 */
using Jalmeria.Localization;
using Jalmeria.Save;
using UnityEngine.UI;

public class VersionNumber : UnityEngine.MonoBehaviour
{
	private void OnEnable()
	{
		LocalizationManager.Instance.onLanguageChanged += UpdateText;
	}

	private void OnDisable()
	{
		LocalizationManager.Instance.onLanguageChanged -= UpdateText;
	}

	/// <summary>
	/// OnEnable only subscribes, so Start fills in the first text.
	/// </summary>
	private void Start()
	{
		UpdateText();
	}

	private void UpdateText()
	{
		GetComponent<Text>().text = LocalizationManager.Instance.GetTranslation("GameVersion").Replace("%gameVersion%", GlobalControl.Instance.gameVersion).ToUpper();
	}
}

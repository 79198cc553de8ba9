using Jalmeria.Localization;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	/// <summary>
	/// Shows a line of dialog with a villager's portrait and name. The constructor sets the static
	/// instance.
	/// </summary>
	public class VillagerDialogPanel : MonoBehaviour
	{

		/// <summary>
		/// Image of the villager's portrait
		/// </summary>
		public Image portrait;

		/// <summary>
		/// Text of the villager's name
		/// </summary>
		public Text nameText;

		/// <summary>
		/// Villager's dialog text
		/// </summary>
		public Text dialogText;

		/// <summary>
		/// Reference to the speaking villager
		/// </summary>
		private Villager speakingVillager;

		/// <summary>
		/// Key to the dialog text
		/// </summary>
		private string dialogTextKey;

		public float minReadingTime = 2f;
		private float lastOpeningTime;

		private static VillagerDialogPanel instance;
		public static VillagerDialogPanel Instance => instance;

		public VillagerDialogPanel() : base()
		{
			instance = this;
		}

		public void SetDialog(Villager villager, string dialog)
		{
			SetSpeakingVillager(villager);
			SetText(dialog);
		}

		public void SetSpeakingVillager(Villager villager)
		{
			speakingVillager = villager;
			portrait.sprite = villager.portraitCircle;
			UpdateVillagerNameText();
		}

		public void SetText(string text)
		{
			SetText(text, true);
		}

		/// <summary>
		/// textKey is a localization key, not display text. It is stored so it can be translated
		/// again later.
		/// </summary>
		public void SetText(string textKey, bool showDialog)
		{
			dialogTextKey = textKey;
			UpdateDialogText();
			if (showDialog)
			{
				gameObject.SetActive(true);
				// The object is activated first because the fade needs it active.
				GetComponent<FadingUI>().FadeIn();
			}
		}

		private void OnEnable()
		{
			LocalizationManager.Instance.onLanguageChanged += OnLanguageChanged;
			lastOpeningTime = UnityEngine.Time.time;
		}

		private void OnDisable()
		{
			LocalizationManager.Instance.onLanguageChanged -= OnLanguageChanged;
		}

		/// <summary>
		/// The name and the dialog text, from its stored key, are translated again.
		/// </summary>
		private void OnLanguageChanged()
		{
			UpdateVillagerNameText();
			UpdateDialogText();
		}

		private void UpdateVillagerNameText()
		{
			nameText.text = LocalizationManager.Instance.GetTranslation("DialogPanelVillagerName").Replace("%villagerName%", Utility.GetVillagerDisplayName(speakingVillager));
		}

		private void UpdateDialogText()
		{
			// The translated line is wrapped in quotation marks.
			dialogText.text = "\"" + LocalizationManager.Instance.GetTranslation(dialogTextKey) + "\"";
		}

		public void FadeOutIfNotTooEarly()
		{
			// Same minimum reading time guard as the death panel, measured from OnEnable.
			if (UnityEngine.Time.time - lastOpeningTime >= minReadingTime)
			{
				GetComponent<FadingUI>().FadeOut();
			}
		}
	}
}

/*
 * Shows a dead villager's portrait with a localized message chosen by cause of death. The text is
 * rebuilt from the stored name and cause whenever the language changes. Fading out is refused
 * until minReadingTime has passed since the panel was enabled.
 */
using Jalmeria.Localization;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class VillagerDeathPanel : MonoBehaviour
	{
		public Image portrait;
		public Text text;

		public string starvationKey;
		public string hypothermiaKey;

		public float minReadingTime = 2f;
		private float lastOpeningTime;

		private static VillagerDeathPanel instance;

		private string villagerName;
		private Village.Village.DeathCause deathCause;

		private void OnEnable()
		{
			LocalizationManager.Instance.onLanguageChanged += UpdateText;
			lastOpeningTime = UnityEngine.Time.time;
		}

		private void OnDisable()
		{
			LocalizationManager.Instance.onLanguageChanged -= UpdateText;
		}

		public void SetData(Villager villager, Village.Village.DeathCause deathCause)
		{
			portrait.sprite = villager.portraitCircle;
			this.villagerName = villager.name;
			this.deathCause = deathCause;
			UpdateText();
			GetComponent<FadingUI>().FadeIn();
		}

		public void UpdateText()
		{
			string textKey = null;
			// Any other cause leaves textKey null.
			switch(deathCause)
			{
				case Village.Village.DeathCause.Starvation:
					textKey = starvationKey;
					break;
				case Village.Village.DeathCause.Hypothermia:
					textKey = hypothermiaKey;
					break;
			}
			text.text = LocalizationManager.Instance.GetTranslation(textKey).Replace("%name%", villagerName);
		}

		public void FadeOutIfNotTooEarly()
		{
			// Example: if the panel opened at 10 s with a minReadingTime of 2, a call at 11.5 s is
			// ignored and a call at 12 s fades it out.
			if (UnityEngine.Time.time - lastOpeningTime >= minReadingTime)
			{
				GetComponent<FadingUI>().FadeOut();
			}
		}
	}
}

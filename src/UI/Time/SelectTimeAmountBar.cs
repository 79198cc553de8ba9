/*
 * A slider for choosing how much time to spend, shown as localized text and an OK or KO background
 * depending on whether the selected villager's actionTime covers it. Each slider change stores the
 * whole-number value, refreshes the sprite and the text, then calls the listeners, which can read
 * CurrentReqTime.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Jalmeria.Localization;

namespace Jalmeria.UI.Time
{
  public class SelectTimeAmountBar : MonoBehaviour
  {
    public delegate void TimeSliderValueChangeListener();

    public Text currentReqTimeText;
    public Slider spendTimeSlider;
    public Image timeToSpendBackgroundImage;
    public Sprite timeToSpendBgOKSprite;
    public Sprite timeToSpendBgKOSprite;

    public TimeSliderValueChangeListener timeSliderValueChangeListeners;

    private int currentReqTime;

    void Start()
    {
      // Starts the choice at 1, clamped by the slider's own range.
      spendTimeSlider.value = 1;
    }

    void OnEnable()
    {
      LocalizationManager.Instance.onLanguageChanged += UpdateTexts;
    }

    void OnDisable()
    {
      LocalizationManager.Instance.onLanguageChanged -= UpdateTexts;
    }

    /// <summary>
    /// Public so callers can recheck the fit after the villager or its actionTime changes without
    /// the slider moving.
    /// </summary>
    public void UpdateValidity()
    {
      timeToSpendBackgroundImage.sprite = VillagerUI.VillagerSelector.Instance.SelectedVillager.actionTime >= currentReqTime ? timeToSpendBgOKSprite : timeToSpendBgKOSprite;
    }

    public void OnTimeSliderValueChange()
    {
      currentReqTime = (int)spendTimeSlider.value;

      UpdateValidity();

      UpdateTexts();

      if (timeSliderValueChangeListeners != null)
      {
        timeSliderValueChangeListeners();
      }
    }

    void UpdateTexts()
    {
      currentReqTimeText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", currentReqTime.ToString());
    }

    public int CurrentReqTime
    {
      get { return currentReqTime; }
    }

    public bool Interactable
    {
      set
      {
        spendTimeSlider.interactable = value;
      }
    }
  }
}

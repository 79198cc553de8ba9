/*
 * Shows how much of a total required time is already spent and lets the player choose, with a
 * slider, how much more to spend now. SetData draws the spent part as a bar whose width is
 * proportional to this object's preferred width. SpendTime adds the slider's amount to that part
 * and tweens both the bar and the slider. When both tweens finish, the parent
 * ProgressiveRequiredTimeBarCaller is told. The texts follow language changes while the bar is
 * enabled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Jalmeria.Localization;

namespace Jalmeria.UI.Time
{
  public class ProgressiveRequiredTimeBar : MonoBehaviour
  {
    public Text remainingReqTimeText;
    public Text spentTimeText;
    public Text currentReqTimeText;
    public LayoutElement spentTimeBar;
    public Slider spendTimeSlider;
    public Image timeToSpendBackgroundImage;
    public Sprite timeToSpendBgOKSprite;
    public Sprite timeToSpendBgKOSprite;

    private int totalReqTime;
    private int spentTime;
    private int currentReqTime;

    /// <summary>
    /// Number of spend tweens still running; non-zero means an animation is in progress.
    /// </summary>
    private int runningTweens;

    private void OnEnable()
    {
      LocalizationManager.Instance.onLanguageChanged += UpdateTexts;
    }

    private void OnDisable()
    {
      LocalizationManager.Instance.onLanguageChanged -= UpdateTexts;
    }

    public void SetData(int totalReqTime, int spentTime)
    {
      this.totalReqTime = totalReqTime;
      this.spentTime = spentTime;

      spentTimeBar.gameObject.SetActive(spentTime > 0);

      // For example, a 200-wide bar with totalReqTime 10 and spentTime 3 gets 20 per unit, so the
      // spent bar is 60 wide.
      spentTimeBar.preferredWidth = TimeUnit * spentTime;

      // The slider covers only the time still left to spend, for example 10 - 3 = 7.
      spendTimeSlider.maxValue = totalReqTime - spentTime;
      spendTimeSlider.value = 0;

      UpdateTexts();
    }

    float TimeUnit
    {
      // Width of one time unit, so SetData must run before SpendTime to set totalReqTime.
      get { return GetComponent<LayoutElement>().preferredWidth / totalReqTime; }
    }

    public void SpendTime(float tweenTime = 1)
    {
      spentTimeBar.gameObject.SetActive(true);

      // currentReqTime comes from the last slider change, so this adds the amount chosen before
      // the call.
      spentTime += currentReqTime;

      // Two tweens follow, one for the bar and one for the slider, and TweenFinished counts them
      // down.
      runningTweens = 2;

      spentTimeBar.DOPreferredSize(new Vector2(TimeUnit * spentTime, spentTimeBar.preferredHeight), tweenTime).SetEase(Ease.InOutSine).OnComplete(TweenFinished);

      // Fractional values let the slider glide back to 0; whole numbers are restored when both
      // tweens end.
      spendTimeSlider.wholeNumbers = false;
      spendTimeSlider.DOValue(0, tweenTime).SetEase(Ease.InOutSine).OnComplete(TweenFinished);
    }

    private void TweenFinished()
    {
      runningTweens--;

      if (runningTweens == 0)
      {
        spendTimeSlider.wholeNumbers = true;
        GetComponentInParent<ProgressiveRequiredTimeBarCaller>().SpendTimeAnimationFinished();
      }
    }

    public void OnTimeSliderValueChange()
    {
      // Truncates fractional values reached during a tween, so the texts show whole units.
      currentReqTime = (int)spendTimeSlider.value;

      // While tweens run, the validity sprite is left as it was.
      if (runningTweens == 0)
      {
        timeToSpendBackgroundImage.sprite = VillagerUI.VillagerSelector.Instance.SelectedVillager.actionTime >= currentReqTime ? timeToSpendBgOKSprite : timeToSpendBgKOSprite;
      }

      UpdateTexts();
    }

    void UpdateTexts()
    {
      spentTimeText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", spentTime.ToString());
      currentReqTimeText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", currentReqTime.ToString());
      remainingReqTimeText.text = LocalizationManager.Instance.GetTranslation("VillagerTimeBarLongVersion").Replace("%time%", (totalReqTime - spentTime).ToString());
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

/*
 * Shows a required time as localized text with an OK or KO sprite, and optionally a text colour,
 * depending on whether the time fits. The short overload checks the fit against the selected
 * villager's actionTime, while the other takes the result from the caller. The tooltip, if
 * assigned, gets the base time, the final time and the skill.
 */
using Jalmeria.UI.Tooltip;
using Jalmeria.Village;
using Jalmeria.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Time
{
  public class RequiredTimeBar : MonoBehaviour
  {
    public Text timeText;
    public Image image;
    public Sprite okSprite;
    public Sprite koSprite;
    public bool changeTextColor;
    public Color okTextColor;
    public Color koTextColor;

    public TimeReqTooltip timeReqTooltip;

    public void SetTime(int finalReqTime, int baseReqTime, Skill skill = null)
    {
      // Equal values count as OK, for example actionTime 5 with finalReqTime 5.
      SetTime(finalReqTime, baseReqTime, skill, VillagerUI.VillagerSelector.Instance.SelectedVillager.actionTime >= finalReqTime);
    }

    public void SetTime(int finalReqTime, int baseReqTime, Skill skill, bool ok)
    {
      timeText.text = LocalizationManager.Instance.GetTranslation("RequiredTimeBarText").Replace("%time%", finalReqTime.ToString());

      image.sprite = ok ? okSprite : koSprite;

      if (changeTextColor)
      {
        timeText.color = ok ? okTextColor : koTextColor;
      }

      if (timeReqTooltip != null)
      {
        timeReqTooltip.SetData(baseReqTime, finalReqTime, skill);
      }
    }
  }
}

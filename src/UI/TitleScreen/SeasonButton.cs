/*
 * Button carrying a start season for SurvivalMenu's custom parameters.
 */
using static Jalmeria.Climate;
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;

namespace Jalmeria.UI.TitleScreen
{
  public class SeasonButton : NewSurvivalGamePanelButton
  {
    public Season data;
  }
}

/*
 * Button carrying a storm frequency for SurvivalMenu's custom parameters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;

namespace Jalmeria.UI.TitleScreen
{
  public class StormFrequencyButton : NewSurvivalGamePanelButton
  {
    public NewSurvivalGameParameters.StormFrequency data;
  }
}

/*
 * Button carrying an island size that SurvivalMenu copies into the custom parameters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;

namespace Jalmeria.UI.TitleScreen
{
  public class IslandSizeButton : NewSurvivalGamePanelButton
  {
    public NewSurvivalGameParameters.IslandSize data;
  }
}

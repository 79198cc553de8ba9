/*
 * Button carrying a resource distribution that SurvivalMenu copies into the custom parameters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;

namespace Jalmeria.UI.TitleScreen
{
  public class ResourceDistributionButton : NewSurvivalGamePanelButton
  {
    public NewSurvivalGameParameters.ResourceDistribution data;
  }
}

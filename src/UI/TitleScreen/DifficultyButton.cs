/*
 * Button carrying a difficulty preset that SurvivalMenu reads; Custom selects the editable setup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;

namespace Jalmeria.UI.TitleScreen
{
  public class DifficultyButton : NewSurvivalGamePanelButton
  {
    public enum DifficultyPreset
    {
      Peaceful,
      Normal,
      Merciless,
      Custom
    }

    public DifficultyPreset data;
  }
}

/*
 * Collects the settings for a new survival game and starts it. Picking a difficulty preset points
 * selectedParams at one of three preset assets or at a private copy of the normal preset. The four
 * option handlers only ever write into that copy, so the preset assets stay unchanged.
 * StartNewGame passes the chosen parameters and difficulty to GlobalControl and starts the level,
 * with a seed only for the custom setup. Start must run before any option handler, because those
 * handlers write to the copy that Start creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Save;
using Jalmeria.Localization;
using Jalmeria.ProcGen;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Audio;

namespace Jalmeria.UI
{
  public class SurvivalMenu : MonoBehaviour
  {
    public LocalizedUIText difficultyDescription;
    public GameObject customDifficultyPanel;
    public InputField seedInput;
    public NewSurvivalGameParameters peacefulParams;
    public NewSurvivalGameParameters normalParams;
    public NewSurvivalGameParameters mercilessParams;
    public TeamSelectionPanel teamSelectionPanel;

    private NewSurvivalGameParameters customParams;
    private NewSurvivalGameParameters selectedParams;
    private GameConstants.GameDifficulty selectedDifficulty;

    void Start()
    {
      // Custom settings edit this copy, never normalParams itself, so a custom game starts from
      // the normal values.
      customParams = Instantiate(normalParams, GlobalControl.Instance.transform);

      // Normal is selected by default, so StartNewGame has parameters even if the player never
      // picks a preset.
      OnDifficultySelected(TitleScreen.DifficultyButton.DifficultyPreset.Normal);
    }

    /// <summary>
    /// Toggle-group entry point that reads the preset stored on the selected DifficultyButton and
    /// forwards it.
    /// </summary>
    public void OnDifficultySelected(ToggleButtonGroup buttonGroup)
    {
      OnDifficultySelected(buttonGroup.selectedButton.GetComponent<TitleScreen.DifficultyButton>().data);
    }

    public void OnDifficultySelected(TitleScreen.DifficultyButton.DifficultyPreset difficulty)
    {
      // The description text and the custom panel are shown alternately, so exactly one of them is
      // visible.
      difficultyDescription.gameObject.SetActive(difficulty != TitleScreen.DifficultyButton.DifficultyPreset.Custom);
      customDifficultyPanel.SetActive(difficulty == TitleScreen.DifficultyButton.DifficultyPreset.Custom);

      if (difficulty != TitleScreen.DifficultyButton.DifficultyPreset.Custom)
      {
        // For example, Merciless gives the key GameModeDescMerciless.
        difficultyDescription.Key = "GameModeDesc" + difficulty.ToString();

        switch(difficulty)
        {
          case TitleScreen.DifficultyButton.DifficultyPreset.Peaceful:
            selectedDifficulty = GameConstants.GameDifficulty.Peaceful;
            selectedParams = peacefulParams;
            break;
          case TitleScreen.DifficultyButton.DifficultyPreset.Normal:
            selectedDifficulty = GameConstants.GameDifficulty.Normal;
            selectedParams = normalParams;
            break;
          case TitleScreen.DifficultyButton.DifficultyPreset.Merciless:
            selectedDifficulty = GameConstants.GameDifficulty.Merciless;
            selectedParams = mercilessParams;
            break;
        }
      }
      else
      {
        selectedDifficulty = GameConstants.GameDifficulty.Custom;
        // Custom reuses the same copy each time, so options set earlier are kept when the player
        // switches away and back.
        selectedParams = customParams;
      }
    }

    public void OnStormFrequencySelected(ToggleButtonGroup toggleButtonGroup)
    {
      customParams.stormFrequency = toggleButtonGroup.selectedButton.GetComponent<TitleScreen.StormFrequencyButton>().data;
    }

    public void OnIslandSizeSelected(ToggleButtonGroup toggleButtonGroup)
    {
      customParams.islandSize = toggleButtonGroup.selectedButton.GetComponent<TitleScreen.IslandSizeButton>().data;
    }

    public void OnStartSeasonSelected(ToggleButtonGroup toggleButtonGroup)
    {
      customParams.startSeason = toggleButtonGroup.selectedButton.GetComponent<TitleScreen.SeasonButton>().data;
    }
    
    public void OnResourceDistributionSelected(ToggleButtonGroup toggleButtonGroup)
    {
      customParams.resourceDistribution = toggleButtonGroup.selectedButton.GetComponent<TitleScreen.ResourceDistributionButton>().data;
    }

    public void StartNewGame()
    {
      string seed = null;

      // Preset games pass a null seed; only custom games use the typed seed, or a random one when
      // the field is empty.
      if (selectedParams == customParams)
      {
        seed = seedInput.text;
        if (seed.Length == 0)
        {
          seed = MapGenerator.GetRandomSeed();
        }
      }

      GlobalControl.Instance.newSurvivalGameParameters = selectedParams;
      GlobalControl.Instance.gameDifficulty = selectedDifficulty;

      GlobalControl.Instance.StartLevel(-1, teamSelectionPanel.SelectedTeam, seed);
    }

    public void Update()
    {
      // Cancel hides this menu only while UI interaction is permitted and the menu isn't blocked,
      // or when there is no interaction manager.
      if (InteractionManager.Instance == null || (InteractionManager.Instance.UIInteractionPermitted && !InteractionManager.Instance.IsBlocked(gameObject)))
      {
        if (RebindableInput.GetKeyDown("Cancel"))
        {
          gameObject.SetActive(false);
        }
      }
    }
  }
}

using System.Linq;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    /// <summary>What a player's clicks and keys do, through the game's own handlers, with frames played between.</summary>
    public static partial class Play
    {
        /// <summary>A new survival game from the title menu: custom settings (the menu's defaults), the seed, the first three villagers, then the team panel's start button.</summary>
        public static void NewSurvivalGame(string seed)
        {
            SurvivalMenu menu = Scenes.Find<SurvivalMenu>();
            menu.OnDifficultySelected(DifficultyButton.DifficultyPreset.Custom);
            menu.seedInput.text = seed;
            TeamSelectionPanel team = Scenes.Find<TeamSelectionPanel>();
            foreach (Village.Villager villager in Content.Villagers.Take(team.teamSlots.Length))
            {
                team.ToggleCharacterRecruited(villager);
            }
            team.startGameButton.OnPointerClick(new PointerEventData(null));
            WaitForLevel();
        }

        /// <summary>Frames until the level's village runs.</summary>
        public static void WaitForLevel()
        {
            if (!Engine.PlayUntil(() => Village.Village.Instance != null && Village.Village.Instance.run && Village.Village.Instance.Villagers.Count > 0
                && InteractionManager.Instance.MapInteractionPermitted, 20000))
            {
                throw new System.InvalidOperationException("The level did not start.");
            }
        }

        /// <summary>The confirm dialog's yes button, when the dialog is open.</summary>
        public static void Confirm()
        {
            ConfirmDialog dialog = DialogManager.Instance.confirmDialog;
            if (dialog.gameObject.activeSelf)
            {
                dialog.OnConfirm();
                dialog.GetComponent<FadingUI>().FadeOut();
            }
        }

        /// <summary>The end-turn button, then frames through the night until the new day.</summary>
        public static void EndTurn()
        {
            int turn = Village.Village.Instance.levelMap.calendar.turn;
            Scenes.Find<EndTurnButton>().TryEndTurn();
            Confirm();
            // The sun button, which TurnComponent turns through the night, is back at dawn.
            if (!Engine.PlayUntil(() => Village.Village.Instance.levelMap.calendar.turn > turn && InteractionManager.Instance.UIInteractionPermitted
                && TurnComponent.Instance.button.enabled, 20000))
            {
                throw new System.InvalidOperationException("The turn did not end.");
            }
        }
    }
}

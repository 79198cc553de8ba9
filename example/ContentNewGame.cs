using System;
using Jalmeria.UI;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalmeria.Example
{
    public static partial class Content
    {
        /// <summary>
        /// The survival menu's option groups, as the title scene holds them: the difficulty presets
        /// on the menu, and under its custom panel the storm frequency, island size, start season
        /// and resource distribution. Each group calls its menu handler when a button is clicked;
        /// the buttons of Normal's values start selected.
        /// </summary>
        public static void SurvivalMenuButtons(SurvivalMenu menu)
        {
            menu.customDifficultyPanel = new GameObject("Custom Difficulty Panel");
            menu.customDifficultyPanel.transform.SetParent(menu.transform, false);
            Transform custom = menu.customDifficultyPanel.transform;
            Group<DifficultyButton, DifficultyButton.DifficultyPreset>(menu.transform, menu.OnDifficultySelected, (b, v) => b.data = v,
                DifficultyButton.DifficultyPreset.Normal, DifficultyButton.DifficultyPreset.Peaceful, DifficultyButton.DifficultyPreset.Normal,
                DifficultyButton.DifficultyPreset.Merciless, DifficultyButton.DifficultyPreset.Custom);
            Group<StormFrequencyButton, NewSurvivalGameParameters.StormFrequency>(custom, menu.OnStormFrequencySelected, (b, v) => b.data = v,
                NewSurvivalGameParameters.StormFrequency.Normal, NewSurvivalGameParameters.StormFrequency.None,
                NewSurvivalGameParameters.StormFrequency.Normal, NewSurvivalGameParameters.StormFrequency.Frequent);
            Group<IslandSizeButton, NewSurvivalGameParameters.IslandSize>(custom, menu.OnIslandSizeSelected, (b, v) => b.data = v,
                NewSurvivalGameParameters.IslandSize.Medium, NewSurvivalGameParameters.IslandSize.Small,
                NewSurvivalGameParameters.IslandSize.Medium, NewSurvivalGameParameters.IslandSize.Large);
            Group<SeasonButton, Climate.Season>(custom, menu.OnStartSeasonSelected, (b, v) => b.data = v,
                Climate.Season.SPRING, Climate.Season.SPRING, Climate.Season.SUMMER, Climate.Season.FALL, Climate.Season.WINTER);
            Group<ResourceDistributionButton, NewSurvivalGameParameters.ResourceDistribution>(custom, menu.OnResourceDistributionSelected, (b, v) => b.data = v,
                NewSurvivalGameParameters.ResourceDistribution.Optimal, NewSurvivalGameParameters.ResourceDistribution.Optimal,
                NewSurvivalGameParameters.ResourceDistribution.Fair, NewSurvivalGameParameters.ResourceDistribution.Random);
        }

        private static CharacterListItem characterListItemPrefab;

        /// <summary>
        /// A team panel: its three slots, the list's entries, each taking a click (a locked
        /// villager's is refused), and its start button, which calls the menu's start.
        /// </summary>
        public static void TeamPanel(TeamSelectionPanel panel, UnityAction start)
        {
            if (characterListItemPrefab == null)
            {
                characterListItemPrefab = Scenes.Prefab<CharacterListItem>("Character List Item", i => i.gameObject.AddComponent<CharacterListItemButton>());
            }
            panel.characterListItemPrefab = characterListItemPrefab;
            panel.teamSlots = Scenes.Parts<TeamSlot>(panel, 3);
            Array.ForEach(panel.teamSlots, slot => slot.teamSelectionPanel = panel);
            panel.startGameButton = Scenes.Parts<Button>(panel, 1)[0];
            panel.startGameButton.onClick.AddListener(start);
        }

        /// <summary>A toggle group of one button a value, the first value's button selected, calling the handler on each click.</summary>
        private static void Group<TButton, TValue>(Transform parent, Action<ToggleButtonGroup> handler, Action<TButton, TValue> set, TValue selected, params TValue[] values)
            where TButton : NewSurvivalGamePanelButton
        {
            GameObject go = new GameObject(typeof(TButton).Name + " Group");
            go.transform.SetParent(parent, false);
            ToggleButtonGroup group = go.AddComponent<ToggleButtonGroup>();
            group.onSelectionChange = new UnityEvent();
            group.onSelectionChange.AddListener(() => handler(group));
            foreach (TValue value in values)
            {
                GameObject buttonObject = new GameObject(value.ToString());
                buttonObject.transform.SetParent(go.transform, false);
                Button button = buttonObject.AddComponent<Button>();
                buttonObject.AddComponent<ToggleButton>();
                set(buttonObject.AddComponent<TButton>(), value);
                if (value.Equals(selected))
                {
                    group.selectedButton = button;
                }
            }
        }
    }
}

using Jalmeria.UI;
using Jalmeria.UI.Options;
using Jalmeria.UI.SaveLoad;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalmeria.Example
{
    /// <summary>
    /// The options' and menus' part: the escape menu with its options panel and its key, the
    /// title's key help, the villager panels and the canvas that the UI scale sizes.
    /// </summary>
    public static partial class Content
    {
        /// <summary>The inputs that the title's key help lists.</summary>
        public static readonly string[] UsefulKeyNames = { "EndTurn", "Menu", "JournalWindow", "StorageWindow", "Toggle HUD" };

        private static OptionsPanel optionsPanelPrefab;

        /// <summary>The title's key help.</summary>
        public static void UsefulKeys(UsefulKeysPanel panel)
        {
            panel.usefulKeyNames = UsefulKeyNames;
        }

        /// <summary>
        /// The escape menu's options panel, built once: its key bindings show with it, each line a
        /// button that waits for the new key.
        /// </summary>
        public static void EscMenu(EscMenu menu)
        {
            if (optionsPanelPrefab == null)
            {
                optionsPanelPrefab = Scenes.Prefab<OptionsPanel>("Options Panel", p =>
                {
                    p.rebindingMenu = Scenes.Parts<RebindingMenu>(p, 1)[0];
                    p.rebindingMenu.keyLinePrefab = Scenes.Prefab<UsefulKeyPanel>("Key Line", l => l.gameObject.AddComponent<Button>());
                });
            }
            menu.optionsPanelPrefab = optionsPanelPrefab;
            // Its save and load buttons open the save list in its place, and Cancel there brings it back.
            FadingUI fader = menu.GetComponent<FadingUI>();
            SaveListPanel list = Scenes.Find<SaveListPanel>();
            list.reopenOnCancel = fader;
            UnityAction open = () =>
            {
                fader.FadeOut();
                list.GetComponent<FadingUI>().FadeIn();
            };
            menu.saveButton = UiObject("Save Button", menu.transform);
            menu.saveButton.AddComponent<Button>().onClick.AddListener(open);
            menu.loadButton = UiObject("Load Button", menu.transform);
            menu.loadButton.AddComponent<Button>().onClick.AddListener(open);
        }

        /// <summary>The wheel button that opens the escape menu, on a click or the Menu key.</summary>
        public static void EscMenuButton(EscMenuButton button, EscMenu menu)
        {
            button.escMenu = menu.gameObject;
            button.gameObject.AddComponent<Button>().onClick.AddListener(() => menu.GetComponent<FadingUI>().FadeIn());
        }

        /// <summary>The level's canvas drawn at a constant pixel size, which the UI scale sizes.</summary>
        public static void UiCanvas(UIManager ui)
        {
            ui.constantPixelSizeCanvasScalers = Scenes.Parts<CanvasScaler>(ui, 1);
        }

        /// <summary>The death panel's messages by cause.</summary>
        public static void DeathPanel(VillagerDeathPanel panel)
        {
            panel.starvationKey = "VillagerStarvedMessage";
            panel.hypothermiaKey = "VillagerFrozeMessage";
        }
    }
}

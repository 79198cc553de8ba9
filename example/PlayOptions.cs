using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.Options;
using Jalmeria.UI.TitleScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>A key pressed for one frame, then released.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.PlayFrame();
            Input.SetKey(key, false);
            Engine.PlayFrame();
        }

        /// <summary>The escape menu's wheel button clicked, then frames while the menu fades in.</summary>
        public static EscMenu OpenEscMenu()
        {
            Scenes.Find<EscMenuButton>().GetComponent<Button>().onClick.Invoke();
            Engine.PlayFrames(10);
            return Scenes.Find<EscMenu>();
        }

        /// <summary>The escape menu opened, then its options button: the options panel fades in above it.</summary>
        public static OptionsPanel OpenOptions()
        {
            EscMenu menu = OpenEscMenu();
            menu.OpenOptionsPanel();
            Engine.PlayFrames(10);
            return menu.optionsPanelInstance;
        }

        /// <summary>The open options panel's key line of the input clicked, then the new key pressed.</summary>
        public static void Rebind(OptionsPanel options, string inputName, KeyCode key)
        {
            int index = RebindableData.Instance.GetCurrentKeys().FindIndex(k => k.inputName == inputName);
            UsefulKeyPanel line = options.rebindingMenu.keyLinesContainer.GetComponentsInChildren<UsefulKeyPanel>()[index];
            line.GetComponent<Button>().onClick.Invoke();
            Engine.PlayFrame();
            PressKey(key);
        }

        /// <summary>The confirm dialog's no button, when the dialog is open.</summary>
        public static void Cancel()
        {
            ConfirmDialog dialog = DialogManager.Instance.confirmDialog;
            if (dialog.gameObject.activeSelf)
            {
                dialog.OnCancel();
                dialog.GetComponent<FadingUI>().FadeOut();
            }
        }

        /// <summary>The escape menu's main menu button, its confirmation, then frames until the title runs.</summary>
        public static void ReturnToTitle()
        {
            LevelController.Instance.ReturnToMainMenu();
            Engine.PlayFrame();
            Confirm();
            if (!Engine.PlayUntil(() => MainMenuController.Instance != null, 1000))
            {
                throw new System.InvalidOperationException("The title did not load.");
            }
            Engine.PlayFrames(2);
        }
    }
}

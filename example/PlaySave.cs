using Jalmeria.Save;
using Jalmeria.UI;
using Jalmeria.UI.SaveLoad;
using UnityEngine;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>A new manual save of the running game under the name.</summary>
        public static void SaveNewGame(string name)
        {
            SaveController.CreateNewSave(SaveController.SaveType.ManualSave, name);
            Engine.PlayFrame();
        }

        /// <summary>The save list panel opened, and its previews, newest first.</summary>
        public static SavedGamePreview[] OpenSaveList()
        {
            SaveListPanel panel = Scenes.Find<SaveListPanel>();
            panel.GetComponent<FadingUI>().FadeIn();
            Engine.PlayFrames(2);
            return panel.previewList.GetComponentsInChildren<SavedGamePreview>(true);
        }

        /// <summary>The save list panel's close button: it fades out.</summary>
        public static void CloseSaveList()
        {
            Scenes.Find<SaveListPanel>().GetComponent<FadingUI>().FadeOut();
            Engine.PlayFrames(30);
        }

        /// <summary>The load button of a preview, its confirmations, then frames until the level runs.</summary>
        public static void LoadSave(SavedGamePreview preview)
        {
            Village.Village before = Village.Village.Instance;
            preview.LoadGame();
            Confirm();
            Engine.PlayFrame();
            Confirm();
            WaitForLoad(before);
        }

        /// <summary>The newest save loaded with the quick load, then frames until its level runs.</summary>
        public static void QuickLoad()
        {
            Village.Village before = Village.Village.Instance;
            SaveController.QuickLoad();
            WaitForLoad(before);
        }

        /// <summary>Frames until a new level's village runs in place of the one before.</summary>
        private static void WaitForLoad(Village.Village before)
        {
            Engine.PlayUntil(() => (object)Village.Village.Instance != before, 1000);
            WaitForLevel();
        }
    }
}

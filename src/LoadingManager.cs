using System.Collections;
using Jalmeria.UI.Dialog;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalmeria
{
    /// <summary>
    /// Loads a scene behind the loading screen. The first instance survives scene loads, so the
    /// loaded scene (Village, MapGenerator, SaveController) keeps reporting progress on the same
    /// screen until the village hides it.
    /// </summary>
    public class LoadingManager : MonoBehaviour
    {
        private static LoadingManager instance;
        public static LoadingManager Instance { get { return instance; } }

        public LoadingScreen loadingScreen;

        private void Awake()
        {
            if (instance == null)
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        public void LoadScene(int sceneIndex)
        {
            loadingScreen.gameObject.SetActive(true);
            loadingScreen.SetProgress(0);
            StartCoroutine(LoadSceneAfterOneFrame(sceneIndex));
        }

        /// <summary>
        /// The frame waited lets the loading screen show before the load.
        /// </summary>
        private IEnumerator LoadSceneAfterOneFrame(int sceneIndex)
        {
            yield return null;
            SceneManager.LoadScene(sceneIndex);
        }

        /// <summary>
        /// Loading stopped: the screen is hidden and the error dialog shows the message key, with
        /// the UI usable so the player can close it and leave through the menu.
        /// </summary>
        public void ReportError(string messageKey)
        {
            loadingScreen.gameObject.SetActive(false);
            InteractionManager.Instance.SetUIInteractionPermitted(true);
            DialogManager.Instance.errorDialog.Open(messageKey, string.Empty);
        }
    }
}

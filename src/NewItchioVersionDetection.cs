/*
 * At start, queries an online endpoint for the latest build version on a win32 channel. If the
 * JSON "latest" field is present and differs from GlobalControl.Instance.gameVersion, it opens a
 * confirm dialog. Confirming opens the download page and quits the application.
 */
using Jalmeria.Save;
using Jalmeria.UI.Dialog;
using System.Collections;
using UnityEngine;

namespace Jalmeria
{
    public class NewItchioVersionDetection : MonoBehaviour
    {
        private const string GET_VERSION_BASE_URL = "https://itch.io/api/1/x/wharf/latest";
        private const string DOWNLOAD_URL = "https://game-downloads.example/latest";

        private class VersionInfo
        {
            public string latest;
        }

        IEnumerator Start()
        {
            string completeURL = GET_VERSION_BASE_URL + "?game_id=YOUR_GAME_ID&channel_name=win32";
            using (WWW www = new WWW(completeURL))
            {
                yield return www;
                var versionInfo = JsonUtility.FromJson<VersionInfo>(www.text);
                // The check is string inequality, so any different value triggers the prompt, not
                // only a newer one.
                if (versionInfo != null && versionInfo.latest != null && !versionInfo.latest.Equals(GlobalControl.Instance.gameVersion))
                {
                    DialogManager.Instance.confirmDialog.Open("NewGameVersionAvailableOnItchio", OpenDownloadLink);
                }
            }
        }

        private void OpenDownloadLink()
        {
            Application.OpenURL(DOWNLOAD_URL);
            // The application quits right after the browser request, so the player can install the
            // new build.
            Utility.QuitApplication();
        }
    }
}

using Jalmeria.Audio;
using Jalmeria.Save;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.UI
{
    /// <summary>
    /// Title screen controller. Instance is null outside the title scene, which tells a running
    /// game apart from the title menu.
    /// </summary>
    public class MainMenuController : MonoBehaviour
    {
        private static MainMenuController instance;
        public static MainMenuController Instance { get { return instance; } }

        public CampaignNewGameMenu campaignNewGameMenu;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// After a scenario is won the title opens straight on the campaign menu.
        /// </summary>
        private void Start()
        {
            AudioManager.Instance.SetMainMenuActive();
            if (GlobalControl.Instance.openCampaignMenuOnTitleScreen)
            {
                campaignNewGameMenu.gameObject.SetActive(true);
            }
        }

        public void NewGame(int levelIndex, Villager[] team, string seed)
        {
            GlobalControl.Instance.StartLevel(levelIndex, team, seed);
        }
    }
}

/*
 * Drives the escape menu. It can create an options panel beside itself and fade that panel in. On
 * Start it hides the load and save buttons in the demo and shows the objects listed in
 * hideInCampaignMode only in Survival mode.
 */
using Jalmeria.UI.Options;
using UnityEngine;

namespace Jalmeria.UI
{
    public class EscMenu : MonoBehaviour
    {
        public OptionsPanel optionsPanelPrefab;
        public OptionsPanel optionsPanelInstance;
        public ScreenManager screenManager;

        public GameObject loadButton;
        public GameObject saveButton;
        public GameObject[] hideInCampaignMode;

        public void InstantiateOptionsPanel()
        {
            // Must run before OpenOptionsPanel, which uses the instance created here. The panel is
            // placed right after this menu among its siblings. This menu's FadingUI is given to
            // the panel both as the menu to reopen on cancel and as its escMenu.
            optionsPanelInstance = Instantiate(optionsPanelPrefab, transform.parent, false);
            optionsPanelInstance.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
            optionsPanelInstance.reopenOnCancel = optionsPanelInstance.escMenu = GetComponent<FadingUI>();
            optionsPanelInstance.screenManager = screenManager;
        }

        public void OpenOptionsPanel()
        {
            optionsPanelInstance.GetComponent<FadingUI>().FadeIn();
        }

        void Start()
        {
            loadButton.SetActive(!Save.GlobalControl.Instance.demo);
            saveButton.SetActive(!Save.GlobalControl.Instance.demo);

            foreach(GameObject go in hideInCampaignMode)
            {
                go.SetActive(LevelController.Instance.GameMode == GameConstants.GameMode.Survival);
            }
        }
    }
}

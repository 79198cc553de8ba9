/*
 * Static access point to the confirm, error and info dialogs. Instance is the last DialogManager
 * to run Awake, and it is null before any has.
 */
using UnityEngine;

namespace Jalmeria.UI.Dialog
{
    public class DialogManager : MonoBehaviour
    {
        private static DialogManager instance;
        public ConfirmDialog confirmDialog;
        public ErrorDialog errorDialog;
        public InfoDialog infoDialog;

        public static DialogManager Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            instance = this;
        }
    }
}

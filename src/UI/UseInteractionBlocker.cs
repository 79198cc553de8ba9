/*
 * Ties a UI object to an interaction blocker for as long as it is enabled. The object uses its own
 * special blocker if set, otherwise the UIManager default. Enabling requires the blocker and
 * listens for clicks on it, and disabling releases it and stops listening. A click on the blocker
 * raises onInteractionBlockerClicked, which can close this UI.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalmeria.UI
{
    public class UseInteractionBlocker : MonoBehaviour
    {
        public UnityEvent onInteractionBlockerClicked;
        public InteractionBlocker specialInteractionBlocker;

        public InteractionBlocker InteractionBlocker
        {
            get
            {
                // Evaluated on every access, so OnEnable and OnDisable each resolve the blocker
                // separately.
                return (this.specialInteractionBlocker == null) ? UIManager.Instance.defaultInteractionBlocker : this.specialInteractionBlocker;
            }
        }

        void OnEnable()
        {
            this.InteractionBlocker.RequireBlocker(this);
            this.InteractionBlocker.mouseDownListeners += MouseDownOnInteractionBlocker;
        }

        void OnDisable()
        {
            // Releasing removes this user from the count, so the blocker can fade out once no
            // other users remain.
            this.InteractionBlocker.ReleaseBlocker(this);
            this.InteractionBlocker.mouseDownListeners -= MouseDownOnInteractionBlocker;
        }

        void MouseDownOnInteractionBlocker()
        {
            this.onInteractionBlockerClicked.Invoke();
        }
    }
}

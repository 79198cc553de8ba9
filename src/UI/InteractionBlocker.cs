/*
 * Blocks the scene behind an open UI with a fading overlay. Each UseInteractionBlocker registers
 * as a user. The overlay fades in when a user arrives after a fade out, and may fade out only when
 * no users remain. Pointer presses on it go to mouseDownListeners, which users fill to close their
 * UI. Enabling and disabling also notify the InteractionManager when it exists and raise the
 * onEnable and onDisable events.
 */
using Jalmeria.UI.Tooltip;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Jalmeria.UI
{
    //Prevents a player from interacting with things while a UI is open
    //It also closes the currently opened UI when the user clicks outisde of it
    public class InteractionBlocker : FadingUI, IPointerDownHandler
    {
        public UnityEvent onEnable;
        public UnityEvent onDisable;
        public MouseDownListener mouseDownListeners;//Used to close the opened UI
        public delegate void MouseDownListener();
        /// <summary>
        /// Registered users. The list never holds a duplicate, so each user counts once.
        /// </summary>
        private List<UseInteractionBlocker> users = new List<UseInteractionBlocker>();

        void OnEnable()
        {
            if (InteractionManager.Instance != null)
            {
                InteractionManager.Instance.InteractionBlockerEnabled(this);
            }

            onEnable.Invoke();
        }

        void OnDisable()
        {
            if (InteractionManager.Instance != null)
            {
                InteractionManager.Instance.InteractionBlockerDisabled(this);
            }

            onDisable.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (mouseDownListeners != null)
            {
                mouseDownListeners.Invoke();
            }
        }

        public void RequireBlocker(UseInteractionBlocker user)
        {
            if(!this.users.Contains(user))
            {
                this.users.Add(user);

                // Fades in only when the last fade call was a fade out, so a second user does not
                // restart the fade.
                if (this.lastFadeCallIsOut)
                {
                    this.FadeIn();
                }
            }
        }

        public void ReleaseBlocker(UseInteractionBlocker user)
        {
            if (this.users.Contains(user))
            {
                this.users.Remove(user);

                // A fade out is requested on every release after a fade in, but
                // IsFadeOutAuthorized refuses it while other users remain. With users A and B,
                // releasing A leaves a count of 1.
                if(!this.lastFadeCallIsOut)
                {
                    this.FadeOut();
                }
            }
        }

        protected override bool IsFadeInAuthorized()
        {
            return true;
        }

        protected override bool IsFadeOutAuthorized()
        {
            return this.users.Count == 0;
        }
    }
}

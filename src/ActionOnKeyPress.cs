/*
 * Calls the configured UnityEvent once, on the frame the chosen key goes down; Update checks this
 * every frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalmeria
{
	public class ActionOnKeyPress: MonoBehaviour
	{
        public KeyCode key;
        public UnityEvent action;

        private void Update()
        {
            if (Input.GetKeyDown(key))
            {
                action.Invoke();
            }
        }
	}
}

/*
 * Calls the configured UnityEvent once, on the frame the chosen key is released; Update checks
 * this every frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalmeria
{
	public class ActionOnKeyRelease: MonoBehaviour
	{
        public KeyCode key;
        public UnityEvent action;

        private void Update()
        {
            if (Input.GetKeyUp(key))
            {
                action.Invoke();
            }
        }
	}
}

/*
 * Base for components that hold a UnityEvent and run it only if their own check in
 * DoActionIfAuthorized allows it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalmeria.UI.ActionAuthorization
{
	public abstract class ActionAuthorizer: MonoBehaviour
	{
        public UnityEvent action;

        public abstract void DoActionIfAuthorized();
	}
}

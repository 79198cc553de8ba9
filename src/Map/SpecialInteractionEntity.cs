/*
 * Holds an action name together with the ActionAuthorizer for that action.
 */
using Jalmeria.UI.ActionAuthorization;
using UnityEngine;

namespace Jalmeria.Map
{
    public class SpecialInteractionEntity : MonoBehaviour
    {
        public string actionName;
        public ActionAuthorizer actionAuthorizer;
    }
}

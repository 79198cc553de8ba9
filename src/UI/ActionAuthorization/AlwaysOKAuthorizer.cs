/*
 * Authorizer whose check always passes, so the action runs every time it is requested.
 */
namespace Jalmeria.UI.ActionAuthorization
{
	public class AlwaysOKAuthorizer: ActionAuthorizer
	{
        public override void DoActionIfAuthorized()
        {
            action.Invoke();
        }
	}
}

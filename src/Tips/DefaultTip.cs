/*
 * Tip whose condition always holds; its text is the plain translation of textKey.
 */
namespace Jalmeria.Tips
{
	public class DefaultTip: AbstractTip
	{
        public override bool ConditionsMet()
        {
            return true;
        }
	}
}

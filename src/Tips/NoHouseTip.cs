/*
 * Tip that applies while the village has no dwellings.
 */
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class NoHouseTip: AbstractTip
	{
        public override bool ConditionsMet()
        {
            return Village.Village.Instance.Dwellings.Count == 0;
        }
	}
}

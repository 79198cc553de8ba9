/*
 * Tip that applies while no soil has been added in the village.
 */
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class NoSoilAddedTip: AbstractTip
	{
        public override bool ConditionsMet()
        {
            return !Village.Village.Instance.SoilAdded;
        }
	}
}

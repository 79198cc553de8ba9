/*
 * Tip that applies while no seed has been planted in the village.
 */
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class NoSeedPlantedTip: AbstractTip
	{
        public override bool ConditionsMet()
        {
            return !Village.Village.Instance.SeedPlanted;
        }
	}
}

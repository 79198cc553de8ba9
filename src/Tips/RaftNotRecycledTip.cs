/*
 * Tip that applies while at least one RecyclableRaft is still on the map.
 */
using Jalmeria.Map;
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class RaftNotRecycledTip: AbstractTip
	{
        public override bool ConditionsMet()
        {
            return Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<RecyclableRaft>().Length > 0;
        }
	}
}

using Jalmeria.Storm;

namespace Jalmeria.Tips
{
	public class StormComingTip: AbstractTip
	{
        public AbstractStorm[] expectedStormTypes;

        public override bool ConditionsMet()
        {
            System.Collections.Generic.List<int> plannedStormsDistance = LevelController.Instance.PlannedStormsDistance;
            // True only when the nearest planned storm is one unit away and the next storm prefab
            // is one of the expected types.
            if (plannedStormsDistance.Count > 0 && plannedStormsDistance[0] == 1 && Utility.Contains(expectedStormTypes, LevelController.Instance.GetNextStormPrefab()))
            {
                return true;
            }
            return false;
        }
	}
}

using Jalmeria.Storm;

namespace Jalmeria.Tips
{
	public class StormComingTip: AbstractTip
	{
        public AbstractStorm[] expectedStormTypes;

        public override bool ConditionsMet()
        {
            System.Collections.Generic.List<int> plannedStormsDistance = LevelController.Instance.PlannedStormsDistance;
            // True only when a planned storm is one unit away (past storms stay in the list with
            // negative distances) and the next storm prefab is one of the expected types.
            if (plannedStormsDistance.Contains(1) && Utility.Contains(expectedStormTypes, LevelController.Instance.GetNextStormPrefab()))
            {
                return true;
            }
            return false;
        }
	}
}

using Jalmeria.UI.Build;

namespace Jalmeria.UI.MapUI
{
    /// <summary>
    /// Stars over a damaged building: its current structure out of its maximum.
    /// </summary>
    public class DamagedBuildingUIOnMap : UIOnMap
    {
        public BuildingStarBar starBar;

        public void UpdateStars()
        {
            starBar.SetData(building.CurrentStructure, building.maxStructure);
        }
    }
}

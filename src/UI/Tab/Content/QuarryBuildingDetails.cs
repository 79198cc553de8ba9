/*
 * Reuses FarmingBuildingDetails unchanged as its own component type.
 */
namespace Jalmeria.UI.Tab.Content
{
    public class QuarryBuildingDetails : FarmingBuildingDetails
    {
    }
}

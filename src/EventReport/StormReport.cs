/*
 * Report holding a storm type language key, its strength and the count of damaged buildings.
 */
namespace Jalmeria.EventReport
{
	public class StormReport : AbstractReport
	{
        public string stormTypeLangKey;
        public int strength;
        public int damagedBuildingCount;
    }
}

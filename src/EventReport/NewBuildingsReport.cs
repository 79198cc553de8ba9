/*
 * Report carrying a list of newly available buildings.
 */
using System.Collections.Generic;

namespace Jalmeria.EventReport
{
	public class NewBuildingsReport : AbstractReport
	{
        public List<Building.Building> newBuildings;
    }
}

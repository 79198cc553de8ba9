/*
 * Report carrying the list of villagers who died.
 */
using System.Collections.Generic;
using Jalmeria.Village;

namespace Jalmeria.EventReport
{
	public class DeadVillagersReport: AbstractReport
	{
        public List<Villager> villagers;
	}
}

/*
 * Report carrying the villagers who arrived as newcomers.
 */
using System.Collections.Generic;
using Jalmeria.Village;

namespace Jalmeria.EventReport
{
	public class NewcomersReport : AbstractReport
	{
        public List<Villager> villagers;
	}
}

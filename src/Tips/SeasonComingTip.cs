/*
 * Tip that announces the configured season: it applies only on day 1 of the season just before it.
 */
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class SeasonComingTip: AbstractTip
	{
        public Climate.Season season;

        public override bool ConditionsMet()
        {
            Climate.Season currentSeason = Village.Village.Instance.levelMap.calendar.Season;
            int currentDayOfSeason = Village.Village.Instance.levelMap.calendar.DayOfSeason;
            // True for one day per cycle: the first day of the season that precedes the configured
            // one.
            if (Climate.GetPrevious(season) == currentSeason && currentDayOfSeason == 1)
            {
                return true;
            }
            return false;
        }
	}
}

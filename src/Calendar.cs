using Jalmeria.Attribute;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// A year has 16 days; the day of year and year come from the turn count.
    /// </summary>
    public class Calendar : MonoBehaviour
    {
        public LevelMap levelMap;
        public int displayOffset; // value to add to turn to get a real date for the player
        public int firstTurnNumber;
        public int turn = 0;
        public bool stuckOnSameDay = false;


        public int DayOfYear
        {
            get
            {
                // While stuck, the date stays frozen on firstTurnNumber whatever the turn is.
                return ((stuckOnSameDay) ? firstTurnNumber : turn) % 16;
            }
        }

        public int Year
        {
            get
            {
                return ((stuckOnSameDay) ? firstTurnNumber : turn) / 16;
            }
        }

        public Climate.Season Season
        {
            get
            {
                return levelMap.climate.GetSeason(DayOfYear);
            }
        }

        public int DayOfSeason
        {
            get
            {
                // Assumes seasonStartDays is indexed by the Season enum value.
                return DayOfYear - levelMap.climate.seasonStartDays[(int)Season];
            }
        }

        // used for UI so that we don't use the turn to trigger events
        public int DisplayTurn
        {
            get
            {
                return turn + displayOffset;
            }
        }

        /// <param name="yearPeriod">yearPeriod to find</param>
        /// <returns>Returns the number of days until the yearPeriod is reached (at most 100)</returns>
        public int YearPeriodToDelay(YearPeriod yearPeriod, Climate climate)
        {
            int i = 1;
            // Starts at tomorrow and gives up at 100 days, so 100 may also mean the period was
            // never found.
            while (!yearPeriod.IsIn((DayOfYear + i) % 16, climate) && i < 100)
            {
                i++;
            }
            return i;
        }
    }
}

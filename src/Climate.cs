using UnityEngine;

namespace Jalmeria
{
    // This class allows us to know what the current season is based on the day of the year.
    // Also defines the properties of seasons.
    public class Climate : MonoBehaviour
    {
        /// <summary>
        /// Order matters: the index of each value is its index in seasonStartDays.
        /// </summary>
        public enum Season
        {
            SPRING,
            SUMMER,
            FALL,
            WINTER
        };

        /// <summary>
        /// Must be in ascending order, with one entry per Season value.
        /// </summary>
        public int[] seasonStartDays; // day of each season start
        public int maxDelay; // number of years until a storm has shifted by one day

        // return the current season given the day of year.
        public Season GetSeason(int dayOfYear)
        {
            // iterate the backwards list of start days to check which season we should be in for the given day of year.
            for (int i = seasonStartDays.Length-1; i >= 0; i--)
            {
                // The first start day at or below the given day from the end is the season; with
                // starts 0, 90, 180, 270 and day 100, the result is SUMMER.
                if (dayOfYear >= seasonStartDays[i])
                {
                    return (Season)i;
                }
            }

            // Days before the first start wrap to the last season.
            return (Season)(seasonStartDays.Length-1);
        }

        // get the start day of a given season
        public int GetSeasonStartDay(Season season)
        {
            return seasonStartDays[(int)season];
        }

        // get the season before 'season'
        public static Season GetPrevious(Season season)
        {
            int next = (int)season - 1;

            // Before SPRING comes WINTER.
            if (next == -1)
            {
                next = (int)Season.WINTER;
            }

            return (Season)next;
        }

        // get the season after 'season'
        public static Season GetNext(Season season)
        {
            int next = (int)season + 1;

            // After WINTER comes SPRING.
            if (next == (int)Season.WINTER + 1)
            {
                next = (int)Season.SPRING;
            }

            return (Season)next;
        }
    }
}

/*
 * Serializable inclusive-start, exclusive-end window of days within a year, with each bound given
 * as a season start day plus an offset. The bounds are computed from the climate's
 * `seasonStartDays`, and the check has no wrap-around. If the end is not after the start, no day
 * matches.
 */
using System;
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    [Serializable]
    public struct YearPeriod
    {

        public Climate.Season minDaySeason;
        public int minDayDelta;
        public Climate.Season maxDaySeason;
        public int maxDayDelta;

        public bool IsIn(int dayOfYear, Climate climate)
        {
            // For example, a start day of 16 with delta 2 and an end day of 32 with delta -1
            // accepts days 18 to 30.
            return dayOfYear >= climate.seasonStartDays[(int)minDaySeason] + minDayDelta
                && dayOfYear < climate.seasonStartDays[(int)maxDaySeason] + maxDayDelta;
        }

    }
}

using System;

namespace BraraVel.Logic.Handlers
{
    static class csDateHandler
    {
        /// <summary>
        /// The week of the given date, Monday-based: Monday 00:00 and the last tick of its Sunday.
        /// </summary>
        internal static (DateTime, DateTime) getWeekStartEnd(DateTime date)
        {
            DateTime start = date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
            return (start, start.AddDays(7).AddTicks(-1));
        }
    }
}

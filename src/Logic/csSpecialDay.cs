/*
 * Holds a named day with a flag saying whether it counts as a half day.
 */
using System;

namespace BraraVel.Logic
{
    public class csSpecialDay
    {
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public bool IsHalfDay { get; set; }

        public csSpecialDay() { }

        public csSpecialDay(DateTime date, string name, bool isHalfDay)
        {
            // Keeps only the calendar date at midnight; assigning Date directly does not strip the
            // time.
            Date = date.Date;
            Name = name;
            IsHalfDay = isHalfDay;
        }
    }
}

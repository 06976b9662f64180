/*
 * Turns a stored time zone row into a TimeZoneInfo. The base offset and daylight shift are whole
 * minutes, and each transition time is minutes after midnight. A daylight-saving transition is
 * either a fixed day of a month or a weekday in a given week of a month.
 */
using Fentevo.DomainMapper;
using System;

namespace Fentevo.Domain
{
    [DBTable()]
    public class TimeZone : FentevoObject
    {
        [Property()]
        public string Name { get; set; }

        [Property()]
        public string Code { get; set; }

        [Property()]
        public int UTCOffset { get; set; }

        [Property()]
        public int DSTDelta { get; set; }

        [Property()]
        public int DSTStartMonth { get; set; }

        [Property()]
        public int DSTStartWeek { get; set; }

        [Property()]
        public int DSTStartDay { get; set; }

        [Property()]
        public int DSTStartTime { get; set; }

        [Property()]
        public int DSTEndMonth { get; set; }

        [Property()]
        public int DSTEndWeek { get; set; }

        [Property()]
        public int DSTEndDay { get; set; }

        [Property()]
        public int DSTEndTime { get; set; }

        /// <summary>
        /// Builds a custom zone whose id is the row Id as text and whose names all equal Name. With
        /// DSTDelta 0 the zone has no adjustment rules. Example: UTCOffset 60 and DSTDelta 60 give
        /// a +01:00 base offset and one rule that adds an hour between the two transitions.
        /// </summary>
        public TimeZoneInfo GetTimeZoneInfo()
        {
            TimeSpan timeZoneOffset = new TimeSpan(0, UTCOffset, 0);
            if (DSTDelta == 0)
                return TimeZoneInfo.CreateCustomTimeZone(Id.ToString(), timeZoneOffset, Name, Name);

            TimeSpan tzDifference = new TimeSpan(0, DSTDelta, 0);

            // TransitionTime takes a time of day on the first calendar day, so the minutes are
            // added to DateTime.MinValue's date. For example, 120 gives 02:00.
            DateTime tzChangeFrom = DateTime.MinValue.Date.AddMinutes((double)DSTStartTime);
            TimeZoneInfo.TransitionTime tzStart;
            // Week 0 selects a fixed-date rule in which DSTStartDay is the day of the month.
            // Otherwise DSTStartWeek is the week within DSTStartMonth and DSTStartDay is cast to
            // DayOfWeek, where 0 is Sunday. The same scheme applies to the end transition below.
            if (DSTStartWeek == 0)
                tzStart = TimeZoneInfo.TransitionTime.CreateFixedDateRule(tzChangeFrom, DSTStartMonth, DSTStartDay);
            else
                tzStart = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(tzChangeFrom, DSTStartMonth, DSTStartWeek, (DayOfWeek)DSTStartDay);

            DateTime tzChangeTo = DateTime.MinValue.Date.AddMinutes((double)DSTEndTime);
            TimeZoneInfo.TransitionTime tzEnd;
            if (DSTEndWeek == 0)
                tzEnd = TimeZoneInfo.TransitionTime.CreateFixedDateRule(tzChangeTo, DSTEndMonth, DSTEndDay);
            else
                tzEnd = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(tzChangeTo, DSTEndMonth, DSTEndWeek, (DayOfWeek)DSTEndDay);

            // One rule spans the whole DateTime range, so the same transitions repeat every year.
            var tzAdjustmentRule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(DateTime.MinValue.Date, DateTime.MaxValue.Date, tzDifference, tzStart, tzEnd);

            TimeZoneInfo.AdjustmentRule[] adjRule = new TimeZoneInfo.AdjustmentRule[] { tzAdjustmentRule };

            return TimeZoneInfo.CreateCustomTimeZone(Id.ToString(), timeZoneOffset, Name, Name, Name, adjRule);
        }
    }
}

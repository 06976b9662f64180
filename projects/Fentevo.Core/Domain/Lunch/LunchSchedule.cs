/*
 * Stores one arrival slot for a place and meal interval as a count of Minutes, and formats it as a
 * clock time.
 */
using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain.Lunch
{
    [DBTable]
    public class LunchSchedule : FentevoObject
    {
        public LunchSchedule()
            : base()
        { }
		
        [Property]
        [XmlAttribute]
        public int PlaceId { get; set; }

        [Property]
        [XmlAttribute]
        public int IntervalId { get; set; }

        [Property]
        [XmlAttribute]
        public int Minutes { get; set; }

        /// <summary>
        /// Splits Minutes into hours and minutes, e.g. 750 gives 12 and 30 and so "12:30", on
        /// today's date; 1440 or more, or a negative value, makes the DateTime constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string toTimeString()
        {
            int hours = Minutes / 60;
            int mins = Minutes % 60;

            DateTime arriveTime =
                new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hours, mins, 0);

            string time = arriveTime.ToString("HH:mm");

            return time;
        }
    }
}

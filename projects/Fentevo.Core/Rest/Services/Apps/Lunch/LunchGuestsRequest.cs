/*
 * Request describing one guest: an id, names and company, the chosen place, interval, schedule and
 * menu, a date, and a front-desk flag, all as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchGuestsRequest
    {
        [XmlAttribute]
        public int GuestId { get; set; }

        /// <summary>
        /// XmlSerializer leaves a string attribute out of the output when its value is null.
        /// </summary>
        [XmlAttribute]
        public string Firstname { get; set; }

        [XmlAttribute]
        public string Lastname { get; set; }

        [XmlAttribute]
        public string Company { get; set; }

        [XmlAttribute]
        public int PlaceId { get; set; }

        [XmlAttribute]
        public int IntervalId { get; set; }

        [XmlAttribute]
        public int ScheduleId { get; set; }

        [XmlAttribute]
        public int MenuId { get; set; }
        [XmlAttribute]
        public DateTime GuestDate { get; set; }

        [XmlAttribute]
        public bool IsFrontDeskVisitor { get; set; }

    }
}

/*
 * Links one Interval to one Timetable at a Position. Timetable.Intervals reads these rows by
 * TimetableId, copies Position onto each loaded interval and sorts by it.
 */
using Fentevo.DomainMapper;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("timetableinterval")]
    [DBTable]
    public class TimetableInterval : FentevoObject
    {
        [XmlAttribute("timetableid"), Property()]
        public int TimetableId { get; set; }

        [XmlAttribute("intervalid"), Property()]
        public int IntervalId { get; set; }

        [XmlAttribute("position"), Property()]
        public int Position { get; set; }
    }
}

/*
 * XML shapes for interval positions grouped by timetable. The wrapper holds one entry per
 * timetable, and each entry pairs a timetable id with its intervals as repeated
 * "intervalsposition" elements, so one document can cover several timetables.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Timetables
{
    [XmlRoot("intervalsintimetable")]
    public class IntervalsInTimetable
    {
        [XmlElement("timetableid")]
        public int TimetableId { get; set; }
        [XmlElement("intervalsposition")]
        public List<TimetableInterval> TimetableIntervals { get; set; }
    }

    [XmlRoot("interval_position_request_response")]
    public class IntervalPositionRequestAndResponse 
    {
        [XmlElement("intervalsintimetable")]
        public List<IntervalsInTimetable> IntervalsInTimetables { get; set; }
    }
}

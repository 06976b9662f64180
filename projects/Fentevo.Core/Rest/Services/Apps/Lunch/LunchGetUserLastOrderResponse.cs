/*
 * Reply with place, interval and schedule ids as XML attributes; it does not derive from
 * ServiceResponseBase, so it has no status or message of its own.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchGetUserLastOrderResponse
    {
        public LunchGetUserLastOrderResponse()
        {}

        [XmlAttribute]
        public int PlaceId { get; set; }
        [XmlAttribute]
        public int IntervalId { get; set; }
        [XmlAttribute]
        public int ScheduleId { get; set; }
    }
}

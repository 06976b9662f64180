/*
 * Request for schedules that selects a place and an interval by id, both written as XML
 * attributes.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetSchedulesRequest
    {
        public LunchGetSchedulesRequest()
        {
        }

        [XmlAttribute]
        public int PlaceId { get; set; }
        [XmlAttribute]
        public int IntervalId { get; set; }
    }
}

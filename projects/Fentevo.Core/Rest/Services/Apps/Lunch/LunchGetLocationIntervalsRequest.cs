/*
 * Asks for a place's intervals; the XML form is a lunch_location_intervals_request element with
 * the place id in an attribute named placeid.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot("lunch_location_intervals_request")]
    public class LunchGetLocationIntervalsRequest
    {
        public LunchGetLocationIntervalsRequest()
        {}

        [XmlAttribute("placeid")]
        public int PlaceId { get; set; }
    }
}

/*
 * Carries a start date and a place id as XML attributes of a LunchDaysRequest root element.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchDaysRequest
    {
        [XmlAttribute]
        public DateTime startDate { get; set; }

        [XmlAttribute]
        public int PlaceId { get; set; }
    }
}

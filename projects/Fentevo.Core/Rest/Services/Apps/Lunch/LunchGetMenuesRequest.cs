/*
 * Request carrying user, visitor and place ids plus a DateFrom to DateTo range, all written as XML
 * attributes of a LunchGetMenuesRequest element.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchGetMenuesRequest
    {
        public LunchGetMenuesRequest()
        { }

        [XmlAttribute]
        public int UserId { get; set; }
        [XmlAttribute]
        public int VisitorId { get; set; }
        [XmlAttribute]
        public int PlaceId { get; set; }
        [XmlAttribute]
        public DateTime DateFrom { get; set; }
        [XmlAttribute]
        public DateTime DateTo { get; set; }
    }
}

/*
 * XML reply listing hotel cards as repeated hotelCard User elements; it has no response base
 * class, so it carries no Status.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
    public class HotelGeneralResponse
    {
        public HotelGeneralResponse() { }

        [XmlElement("hotelCard")]
        public List<User> HotelCards { get; set; }

    }
}

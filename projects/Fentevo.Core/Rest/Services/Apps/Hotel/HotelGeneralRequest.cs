/*
 * An empty XML request body; XmlRoot without a name makes the root element take the class name.
 */
using System.Xml.Serialization;


namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot()]
    public class HotelGeneralRequest
    {
        public HotelGeneralRequest() { }
    }
}

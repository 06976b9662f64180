/*
 * Request naming the visitor whose hardware events are wanted, by its visitorid attribute.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_events_request")]
    public class AddonFrontDeskEventsRequest
    {
        public AddonFrontDeskEventsRequest()
        {
        }

        [XmlAttribute("visitorid")]
        public int VisitorId { get; set; }
    }
}

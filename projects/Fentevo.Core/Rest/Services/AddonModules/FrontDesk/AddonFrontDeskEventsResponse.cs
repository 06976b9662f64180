/*
 * Reply carrying hardware events as repeated hardwareevent elements, each HardwareEvent written
 * directly without a wrapper; the constructor presets success.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_events_response")]
    public class AddonFrontDeskEventsResponse : ServiceResponseBase
    {
        public AddonFrontDeskEventsResponse()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("hardwareevent")]
        public List<HardwareEvent> HardwareEvents { get; set; }
    }
}

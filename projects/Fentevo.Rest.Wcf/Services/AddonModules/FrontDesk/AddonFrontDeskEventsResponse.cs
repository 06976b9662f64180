/*
 * XML response that returns a visitor's hardware events, created with a success status and
 * message.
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
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        public const int InsufficientRights = -2;

        public AddonFrontDeskEventsResponse()
        {
            Status = StatusSuccess;
            Message = "Success";
        }

        /// <summary>
        /// Each event becomes a repeated hardwareevent element with no wrapper, and the list stays
        /// null unless assigned.
        /// </summary>
        [XmlElement("hardwareevent")]
        public List<HardwareEvent> HardwareEvents { get; set; }
    }
}

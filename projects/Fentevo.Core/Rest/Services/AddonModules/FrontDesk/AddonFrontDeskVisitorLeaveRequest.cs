/*
 * Request closing a visit, with the active visitor id and the leave time as attributes; a missing
 * timeout leaves TimeOut at DateTime.MinValue.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_visitor_leave_request")]
    public class AddonFrontDeskVisitorLeaveRequest
    {
        public AddonFrontDeskVisitorLeaveRequest()
        {
        }

        [XmlAttribute("activevisitorid")]
        public int ActiveVisitorId { get; set; }

        [XmlAttribute("timeout")]
        public DateTime TimeOut { get; set; }
    }
}

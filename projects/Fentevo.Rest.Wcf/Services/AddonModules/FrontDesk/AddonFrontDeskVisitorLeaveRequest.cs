/*
 * XML request body that marks an active visitor as leaving, giving the visit's id and the
 * departure time as attributes.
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

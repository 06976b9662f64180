/*
 * Reply listing the access collections offered for visitors, under repeated visitoraccesses
 * elements; the constructor presets success with Status 0.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_accesses_response")]
    public class AddonFrontDeskAccessesResponse : ServiceResponseBase
    {
        public AddonFrontDeskAccessesResponse()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("visitoraccesses")]
        public List<AccessesCollection> VisitorAccesses { get; set; }
    }
}

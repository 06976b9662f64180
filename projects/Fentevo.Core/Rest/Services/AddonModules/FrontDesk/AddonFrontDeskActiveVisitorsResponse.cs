/*
 * Reply listing active front desk visitors as repeated activevisitors elements. The constructor
 * presets success and also sets Translated to true, which the accesses response leaves unset.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_activevisitors_response")]
    public class AddonFrontDeskActiveVisitorsResponse : ServiceResponseBase
    {
        public AddonFrontDeskActiveVisitorsResponse()
        {
            Status = 0;
            Message = "Success";
            Translated = true;
        }

        [XmlElement("activevisitors")]
        public List<ActiveVisitor> ActiveVisitors { get; set; }
    }
}

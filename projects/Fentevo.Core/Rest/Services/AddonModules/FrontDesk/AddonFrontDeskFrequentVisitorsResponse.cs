/*
 * Reply listing frequent visitors as repeated visitors elements, one per Visitor. Like the other
 * visitor list replies, its constructor presets success and sets Translated to true.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_frequentvisitors_response")]
    public class AddonFrontDeskFrequentVisitorsResponse : ServiceResponseBase
    {
        public AddonFrontDeskFrequentVisitorsResponse()
        {
            Status = 0;
            Message = "Success";
            Translated = true;
        }

        [XmlElement("visitors")]
        public List<Visitor> Visitors { get; set; }
    }
}

/*
 * Reply listing front desk visitor cards as User entries under repeated visitorcards elements; the
 * constructor presets success and sets Translated to true.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_cards_response")]
    public class AddonFrontDeskCardsResponse : ServiceResponseBase
    {
        public AddonFrontDeskCardsResponse()
        {
            Status = 0;
            Message = "Success";
            Translated = true;
        }

        [XmlElement("visitorcards")]
        public List<User> VisitorCards { get; set; }
    }
}

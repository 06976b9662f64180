/*
 * Request for frequent visitors matching the given last name and first name search strings, both
 * sent as attributes; an absent attribute leaves its property null.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_frequentvisitors_request")]
    public class AddonFrontDeskFrequentVisitorsRequest
    {
        public AddonFrontDeskFrequentVisitorsRequest()
        {
        }

        [XmlAttribute("searchlastname")]
        public string SearchLastname { get; set; }

        [XmlAttribute("searchfirstname")]
        public string SearchFirstname { get; set; }
    }
}

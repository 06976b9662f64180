/*
 * Declares the XML shapes for setting card data through a controller. The request carries a
 * controller id attribute and a card data element, and the response adds card status and card data
 * to the base status and message.
 */
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;

namespace Fentevo.Rest.Services.Apps.EPurseSetCard
{
    #region  Service requests and responses

    [XmlRoot("appepursesetcardservice_request")]
    public class AppEPurseSetCardServiceRequest
    {
        public AppEPurseSetCardServiceRequest() { }

        [XmlAttribute("controllerid")]
        public int ControllerId { get; set; }

        [XmlElement("carddata")]
        public PelmeRiaProtocolCardData CardData { get; set; }
    }

    [XmlRoot("appepursesetcardservice_response")]
    public class AppEPurseSetCardServiceResponse : ServiceResponseBase
    {
        public const int InsufficientRights = -1;

        public AppEPurseSetCardServiceResponse()
        {
            // Status stays 0 unless it is set to something else, for example InsufficientRights
            // (-1).
            Status = 0;
            Message = "Success";
        }

        [XmlElement("cardstatus")]
        public PelmeRiaProtocolCardStatus CardStatus { get; set; }

        [XmlElement("carddata")]
        public PelmeRiaProtocolCardData CardData { get; set; }
    }
    #endregion
}

/*
 * Defines two response bodies for front-desk lookups. The first is an XML-serialized list of
 * visitor cards that starts with a success status and message. The second is a data-contract paged
 * result holding minimal user rows with total and displayed record counts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_cards_response")]
    public class AddonFrontDeskCardsResponse : ServiceResponseBase
    {
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        public const int InsufficientRights = -2;

        public AddonFrontDeskCardsResponse()
        {
            Status = StatusSuccess;
            Message = "Success";
            Translated = true;
        }

        /// <summary>
        /// Each User is written as its own repeated visitorcards element with no wrapper. The
        /// constructor does not create this list, so it stays null until assigned.
        /// </summary>
        [XmlElement("visitorcards")]
        public List<User> VisitorCards { get; set; }
    }

    [DataContract]
    public class AddonFrontDeskUsersJsonPagedResponse : ServiceResponseBase
    {
        [DataMember]
        public int iTotalRecords { get; set; }
        [DataMember]
        public int iTotalDisplayRecords { get; set; }
        [DataMember]
        public int sEcho { get; set; }
        [DataMember]
        public MinimalUser[] aaData { get; set; }
    }
}

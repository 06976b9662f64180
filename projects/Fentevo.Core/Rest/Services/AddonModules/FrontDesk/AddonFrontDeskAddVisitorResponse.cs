/*
 * Reply to adding a visitor. The constructor makes success the default, Status takes failure codes
 * -7 to -16, and GroupAnnounceId carries the id of the group announce.
 */
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_addvisitor_response")]
    public class AddonFrontDeskAddVisitorResponse : ServiceResponseBase
    {
        public const int StatusErrorAddingVistor = -7;
        public const int StatusWrongTimeIn = -8;
        public const int StatusMissingData = -9;
        public const int InvalidCard = -10;
        public const int StatusNotFrontDeskCard = -11;
        public const int UnknownUser = -12;
        public const int UserWithoutGroup = -13;
        public const int UnknownReservationGuest = -14;
        public const int InvalidReservationGuestStatus = -15;
        public const int UserIsBlocked = -16;

        public AddonFrontDeskAddVisitorResponse()
        {
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// This XmlElement has no name, so the element is called GroupAnnounceId.
        /// </summary>
        [XmlElement()]
        public int GroupAnnounceId { get; set; }
    }
}

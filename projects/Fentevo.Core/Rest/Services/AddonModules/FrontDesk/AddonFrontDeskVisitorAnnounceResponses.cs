/*
 * Reply for visitor announce calls. The constructor starts it with empty announce, location and
 * reason lists, so a fresh reply never serializes null lists. Status takes one of the negative
 * codes on failure.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot()]
    public class AddonFrontDeskVisitorAnnounceResponses : ServiceResponseBase
    {
        public const int FrontDeskLunchOrdersAfterLimit = 10;

        /// <summary>
        /// Codes -1 to -8 belong to this reply and reuse numbers that other replies give other
        /// meanings.
        /// </summary>
        public const int FrontDeskVisitorDataNotPresent = -1;
        public const int FrontDeskUserSessionNotPresent = -2;
        public const int FrontDeskUserForDoesntExist = -3;
        public const int FrontDeskUserNotManager = -4;
        public const int FrontDeskUserCannotCancel = -5;
        public const int FrontDeskGroupMustHaveReason = -6;

        public const int FrontDeskGroupNameNotPresent = -7;
        public const int FrontDeskLocationNotPresent = -8;

        public AddonFrontDeskVisitorAnnounceResponses()
        {
            VisitorAnnounce = new List<HotelReservation>();
            AnnounceLocation = new List<Place>();
            Reasons = new List<Fentevo.FentevoLib.Definitions.GroupVisitReason>();
        }

        [XmlElement()]
        public bool SentEmail { get; set; }

        [XmlElement()]
        public string Recipient { get; set; }

        [XmlElement()]
        public List<HotelReservation> VisitorAnnounce { get; set; }

        [XmlElement()]
        public List<Place> AnnounceLocation { get; set; }

        /// <summary>
        /// The class has no DataContract attribute, so XmlSerializer ignores DataMember and writes
        /// Reasons as a plain public property element named Reasons.
        /// </summary>
        [DataMember()]
        public List<Fentevo.FentevoLib.Definitions.GroupVisitReason> Reasons { get; set; }
    }
}

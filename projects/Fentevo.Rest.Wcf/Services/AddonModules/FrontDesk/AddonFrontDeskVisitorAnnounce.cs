/*
 * Defines the XML request and response for announcing visitors at the front desk. The request
 * carries an announcement id, a reservation action, a time window and the reservation data. The
 * response returns reservations, locations and group visit reasons, plus whether an email was sent
 * and to whom.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// With no names given, the root element and each attribute take the class and property names
    /// as written.
    /// </summary>
    [XmlRoot]
    public class AddonFrontDeskVisitorAnnounceRequest : ServiceResponseBase
    {
        public AddonFrontDeskVisitorAnnounceRequest()
        {
        }

        [XmlAttribute]
        public int AnnounceId { get; set; }
        [XmlAttribute]
        public ReservationStatus AnnounceAction { get; set; }
        [XmlAttribute]
        public DateTime FromTime { get; set; }
        [XmlAttribute]
        public DateTime ToTime { get; set; }
        [XmlElement]
        public HotelReservation AnnounceData { get; set; }
    }

    [XmlRoot]
    public class AddonFrontDeskVisitorAnnounceResponses : ServiceResponseBase
    {
        public const int FrontDeskLunchOrdersAfterLimit = 10;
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
            // The lists start empty so callers can add to them directly, and an empty list marked
            // XmlElement writes no elements.
            VisitorAnnounce = new List<HotelReservation>();
            AnnounceLocation = new List<Place>();
            Reasons = new List<GroupVisitReason>();
        }

        [XmlElement]
        public bool SentEmail { get; set; }
        [XmlElement]
        public string Recipient { get; set; }
        [XmlElement]
        public List<HotelReservation> VisitorAnnounce { get; set; }
        [XmlElement]
        public List<Place> AnnounceLocation { get; set; }
        /// <summary>
        /// Without an XmlElement attribute, the XML serializer writes these items inside one
        /// Reasons wrapper element, unlike the flat lists above.
        /// </summary>
        [DataMember]
        public List<GroupVisitReason> Reasons { get; set; }
    }
}

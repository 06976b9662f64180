/*
 * Request to act on a visitor announce, with the action, the time window and the id as attributes
 * and the reservation data as a child element.
 */
using System;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// XmlRoot with no name makes the root element AddonFrontDeskVisitorAnnounceRequest; the class
    /// also inherits the members of ServiceResponseBase.
    /// </summary>
    [XmlRoot]
    public class AddonFrontDeskVisitorAnnounceRequest : ServiceResponseBase
    {
        public AddonFrontDeskVisitorAnnounceRequest()
        {
        }

        [XmlAttribute()]
        public int AnnounceId { get; set; }

        [XmlAttribute()]
        public ReservationStatus AnnounceAction { get; set; }

        [XmlAttribute()]
        public DateTime FromTime { get; set; }

        [XmlAttribute()]
        public DateTime ToTime { get; set; }

        [XmlElement()]
        public HotelReservation AnnounceData { get; set; }
    }
}

/*
 * Request to register a front desk visitor. The personal and document data, the host, the card,
 * the times, the access group and the visitor type travel as root attributes. The reservation
 * guest ids, announce data and meals go as child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [XmlRoot("jam_frontdesk_addvisitor_request")]
    public class AddonFrontDeskAddVisitorRequest
    {
        public AddonFrontDeskAddVisitorRequest()
        {
        }

        [XmlAttribute("visitorid")]
        public int VisitorId { get; set; }

        [XmlAttribute("lastname")]
        public string Lastname { get; set; }

        [XmlAttribute("firstname")]
        public string Firstname { get; set; }

        [XmlAttribute("picture")]
        public string Picture { get; set; }

        [XmlAttribute("documentnumber")]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// XmlSerializer writes enum member names here and rejects unknown names while reading;
        /// VisitorType behaves the same.
        /// </summary>
        [XmlAttribute("document")]
        public DocumentType Document { get; set; }

        [XmlAttribute("address")]
        public string Address { get; set; }

        [XmlAttribute("city")]
        public string City { get; set; }

        [XmlAttribute("postcode")]
        public string PostCode { get; set; }

        [XmlAttribute("country")]
        public string Country { get; set; }

        /// <summary>
        /// A missing attribute leaves the DateTime at MinValue, so handlers must treat that value
        /// as not given; TimeIn and TimeOut behave the same.
        /// </summary>
        [XmlAttribute("birthdate")]
        public DateTime BirthDate { get; set; }

        /// <summary>
        /// The attribute name visittoid differs from the property name visitoid, so renaming the
        /// property does not change the wire.
        /// </summary>
        [XmlAttribute("visittoid")]
        public int visitoid { get; set; }

        [XmlAttribute("visitto")]
        public string visitto { get; set; }

        [XmlAttribute("company")]
        public string Company { get; set; }

        [XmlAttribute("comments")]
        public string Comments { get; set; }

        [XmlAttribute("card")]
        public string Card { get; set; }

        [XmlAttribute("timein")]
        public DateTime TimeIn { get; set; }

        [XmlAttribute("timeout")]
        public DateTime TimeOut { get; set; }

        [XmlAttribute("accessgroup")]
        public int AccessGroup { get; set; }

        [XmlAttribute("visitortype")]
        public ActiveVisitorType VisitorType { get; set; }

        [XmlAttribute("sourcecard")]
        public string SourceCard { get; set; }

        /// <summary>
        /// Wrapped as a ReservationGuestIds element that holds one ReservationGuestId element per
        /// id.
        /// </summary>
        [XmlArray()]
        [XmlArrayItem("ReservationGuestId")]
        public List<int> ReservationGuestIds { get; set; }

        [XmlAttribute()]
        public int GroupReservationId { get; set; }

        [XmlElement()]
        public HotelReservation AnnounceData { get; set; }
        
        /// <summary>
        /// No item name is given, so each meal is written under an element named after its type,
        /// inside a SelectedMeals wrapper.
        /// </summary>
        [XmlArray()]
        public List<HotelReservationGuestMeal> SelectedMeals { get; set; }
    }
}

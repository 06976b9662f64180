/*
 * XML request body for a hotel guest. Each scalar field is written as an attribute named after its
 * property, and each list as repeated child elements. The file also defines GuestCard, which the
 * hotel hardware and reservation messages reuse to tie a card to a room.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
    public class HotelGuestRequest
    {
        public HotelGuestRequest() { }

        /// <summary>
        /// When an attribute is absent from the XML, ints stay 0, strings stay null and DateTime
        /// values stay DateTime.MinValue.
        /// </summary>
        [XmlAttribute]
        public int VisitorId { get; set; }

        [XmlAttribute]
        public int ActiveVisitorId { get; set; }

        [XmlAttribute]
        public string Firstname { get; set; }

        [XmlAttribute]
        public string Lastname { get; set; }

        [XmlAttribute]
        public string Company { get; set; }

        [XmlAttribute]
        public string Email { get; set; }

        [XmlAttribute]
        public string Notes { get; set; }

        [XmlAttribute]
        public string Phone { get; set; }



        [XmlAttribute]
        public DateTime BirthDate { get; set; }

        [XmlAttribute]
        public string Address { get; set; }

        [XmlAttribute]
        public string City { get; set; }

        [XmlAttribute]
        public string PostCode { get; set; }

        [XmlAttribute]
        public string Country { get; set; }

        [XmlAttribute]
        public string DocumentNumber { get; set; }

        [XmlAttribute]
        public DocumentType Document { get; set; }


        [XmlAttribute]
        public string Card { get; set; }

        [XmlAttribute]
        public DateTime ValidFrom { get; set; }

        [XmlAttribute]
        public DateTime ValidTo { get; set; }

        [XmlAttribute]
        public bool ManualSendMail { get; set; }

        [XmlAttribute]
        public bool SingleRecordPerGroupReservation { get; set; }

        [XmlElement]
        public List<GuestCard> GuestCards { get; set; }

        /// <summary>
        /// Each room id becomes its own HotelRoomIds element, so three rooms give three sibling
        /// elements.
        /// </summary>
        [XmlElement]
        public List<int> HotelRoomIds { get; set; }
    }

    /// <summary>
    /// Each card is one GuestCards element, and its four values are attributes.
    /// </summary>
    public class GuestCard
    {
        [XmlAttribute]
		public int GuestCardId { get; set; }
        [XmlAttribute]
        public int RoomId { get; set; }
        [XmlAttribute]
        public string Card { get; set; }
        [XmlAttribute]
        public GuestCardTypes CardType { get; set; }
    }

}

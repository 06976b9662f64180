/*
 * Carries the data for creating or changing a hotel reservation, in two serialized forms.
 * XmlSerializer writes each XmlAttribute property as an attribute and each XmlElement list as
 * repeated child elements with no wrapper. The class is a DataContract, so DataContractSerializer
 * is opt-in. It sends only ReservationId, Firstname, Lastname and the two time strings, so the
 * guest details, room counts and lists travel in the XML form only.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Apps.Hotel
{
    [XmlRoot]
    [DataContract]
    public class HotelReservationRequest
    {
        [XmlAttribute]
        [DataMember]
        public int ReservationId { get; set; }
        [XmlAttribute]
        public int ReservationGuestId { get; set; }
        [XmlAttribute]
        [IgnoreDataMember]
        public DateTime TimeIn { get; set; }
        [XmlAttribute]
        [IgnoreDataMember]
        public DateTime TimeOut { get; set; }
        /// <summary>
        /// Carries TimeIn under the name TimeIn in the data contract. The getter formats with the
        /// sortable pattern yyyy-MM-ddTHH:mm:ss, which drops fractional seconds and any time-zone
        /// kind. The setter uses DateTime.Parse with the current culture, so a malformed or null
        /// value makes deserialization throw. XmlSerializer also writes this property as an
        /// element, since it has no XmlIgnore.
        /// </summary>
        [DataMember(Name = "TimeIn")]
        public string TimeInJSON { get { return TimeIn.ToString("s"); } set { TimeIn = DateTime.Parse(value); } }
        [DataMember(Name = "TimeOut")]
        public string TimeOutJSON { get { return TimeOut.ToString("s"); } set { TimeOut = DateTime.Parse(value);} }
        [XmlAttribute]
        public Fentevo.Domain.ReservationGuestType GuestType { get; set; }
        [XmlAttribute]
        [DataMember]
        public string Firstname { get; set; }
        [XmlAttribute]
        [DataMember]
        public string Lastname { get; set; }
        [XmlAttribute]
        public string Company { get; set; }
        [XmlAttribute]
        public string Email { get; set; }
        [XmlAttribute]
        public string Phone { get; set; }
        [XmlAttribute]
        public string Address { get; set; }
        [XmlAttribute]
        public string City { get; set; }
        [XmlAttribute]
        public string PostCode { get; set; }
        [XmlAttribute]
        public string Country { get; set; }
        [XmlAttribute]
        public Fentevo.Domain.DocumentType Document { get; set; }
        [XmlAttribute]
        public string DocumentNumber { get; set; }
        [XmlAttribute]
        public int NumberOfRooms { get; set; }
        [XmlAttribute]
        public int NumberOfAdults { get; set; }
        [XmlAttribute]
        public int NumberOfChildren{ get; set; }
        [XmlAttribute]
        public int ActiveVisitorId { get; set; }
        [XmlAttribute]
        public int HotelRoomId { get; set; }
        [XmlAttribute]
        public string Comment { get; set; }
        [XmlAttribute]
        public bool ManualSendMail { get; set; }
        /// <summary>
        /// Each id becomes its own ReservedRoomId element, and an empty list writes nothing.
        /// </summary>
        [XmlElement]
        public List<int> ReservedRoomId { get; set; }
        [XmlElement]
        public List<Fentevo.Domain.HotelReservationGuest> ReservationGuests { get; set; }
        [XmlElement]
        public List<GuestCard> GuestCards { get; set; }
        [XmlElement]
        public List<Fentevo.Domain.ActiveVisitorService> GuestAdditionalServices { get; set; }
    }
}

/*
 * Shapes the reply for hotel reservation calls. It holds a set of negative result codes,
 * reservation data for the XML form, and a per-room list of reservation details. Among the members
 * declared here, that list is the only one DataContractSerializer sends. HotelReservationRooms
 * groups HotelReservationDetail entries under one room id and name, and each detail carries its
 * times as sortable strings, the same way the request does.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.Application.Repositories.Hotel;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Apps.Hotel
{
    [XmlRoot]
    [DataContract]
    public class HotelReservationResponse : ServiceResponseBase
    {
        /// <summary>
        /// The result codes are distinct negative integers from -2 to -14, so a new code needs a
        /// value not yet used here.
        /// </summary>
        public const int ReservationIdNotPresent = -2;
        public const int ReservationNotFound = -3;
        public const int ReservationGuestNotFound = -4;
        public const int ReservationGuestAlreadyCheckedIn = -5;
        public const int ReservationGuestRoomNotSelected = -6;
        public const int ActiveVisitorIdNotPresent = -7;
        public const int ReservationGuestIdNotPresent = -8;
        public const int ReservationCannotBeDeleted = -9;
        public const int ReservationRoomNotAvailable = -10;
        public const int ReservationIncorrectNumberOfRooms = -11;
        public const int ReservationGuestAccessesNotAvailableInPeriod = -12;
        public const int ReservationArrivalCannotChangeWithActiveUsers = -13;
        public const int ReservationNoCardFound = -14;
        /// <summary>
        /// Starts these two lists empty so callers can add to them without a null check, while
        /// HotelReservations and SingleReservationActiveVisitors stay null until assigned.
        /// XmlSerializer runs this constructor, but DataContractSerializer does not, so a list
        /// missing from data-contract input stays null.
        /// </summary>
        public HotelReservationResponse()
        {
            HotelReservationRooms = new List<HotelReservationRooms>();
            HotelAdditionalServices = new List<HotelAdditionalService>();
        }
        [XmlElement]
        public List<HotelReservation> HotelReservations { get; set; }
        [XmlElement]
        public HotelReservation SingleReservation { get; set; }
        [XmlElement]
        public List<ActiveVisitor> SingleReservationActiveVisitors { get; set; }
        [XmlElement]
        public List<HotelAdditionalService> HotelAdditionalServices { get; set; }
        [DataMember]
        public List<HotelReservationRooms> HotelReservationRooms { get; set; }
    }

    [DataContract]
    public class HotelReservationRooms
    {
        /// <summary>
        /// Starts the details list empty, with the same data-contract caveat as the response
        /// constructor.
        /// </summary>
        public HotelReservationRooms()
        {
            HotelReservationDetails = new List<HotelReservationDetail>();
        }
        [DataMember]
        public int HotelRoomId { get; set; }
        [DataMember]
        public string RoomName { get; set; }
        [DataMember]
        public List<HotelReservationDetail> HotelReservationDetails { get; set; }
    }

    [DataContract]
    public class HotelReservationDetail
    {
        [DataMember]
        public int ReservationId { get; set; }
        [IgnoreDataMember]
        public System.DateTime TimeIn { get; set; }
        [IgnoreDataMember]
        public System.DateTime TimeOut { get; set; }
        [DataMember(Name = "TimeIn")]
        public string TimeInJSON { get { return TimeIn.ToString("s"); } set { TimeIn = System.DateTime.Parse(value); } }
        [DataMember(Name = "TimeOut")]
        public string TimeOutJSON { get { return TimeOut.ToString("s"); } set { TimeOut = System.DateTime.Parse(value); } }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string Rooms { get; set; }
    }
}

/*
 * Reply for hotel reservation calls, with codes -2 to -14 as its failure Status values. The
 * response has both an XML root and a data contract, but of the members declared here only
 * HotelReservationRooms carries DataMember. The data-contract form therefore holds just that
 * per-room list, while XML also writes the reservations, active visitors and additional services.
 * HotelReservationRooms groups HotelReservationDetail entries under one room id and name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;


namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
  [DataContract]
  public class HotelReservationResponse : ServiceResponseBase
  {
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
    public HotelReservationResponse()
    {
      // Only these two lists start empty; HotelReservations, SingleReservation and
      // SingleReservationActiveVisitors stay null until they are set.
      HotelReservationRooms = new List<HotelReservationRooms>();
      HotelAdditionalServices = new List<Models.HotelAdditionalService>();
    }
    [XmlElement]
    public List<HotelReservation> HotelReservations { get; set; }
    [XmlElement]
    public HotelReservation SingleReservation { get; set; }

    [XmlElement]
    public List<ActiveVisitor> SingleReservationActiveVisitors { get; set; }

    [XmlElement]
    public List<Models.HotelAdditionalService> HotelAdditionalServices { get; set; }

    [DataMember]
    public List<HotelReservationRooms> HotelReservationRooms { get; set; } 
  }
  [DataContract]
  public class HotelReservationRooms
  {
    public HotelReservationRooms()
    {
      // The list starts empty so each room can collect details without a null check.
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

    /// <summary>
    /// TimeIn and TimeOut carry no DataMember, so the data-contract form of a detail leaves them
    /// out.
    /// </summary>
    public DateTime TimeIn { get; set; }
    public DateTime TimeOut { get; set; }

    [DataMember]
    public string FirstName { get; set; }
    [DataMember]
    public string LastName { get; set; }
    
    [DataMember]
    public string Rooms { get; set; }
  }
}

using System.Runtime.Serialization;

namespace Fentevo.Models;

/// <summary>
/// Under DataContract only members marked DataMember are transferred.
/// </summary>
[DataContract]
public class ReportDisplayData
{
    // Active stay visitor id
    [DataMember]
    public int ActiveVisitorId { get; set; }

    // Guest name from reservation
    [DataMember]
    public string ReservationName { get; set; }

    // Type of reservation
    [DataMember]
    public int ReservationType { get; set; }

    // Guest first name
    [DataMember]
    public string Firstname { get; set; }

    // Guest lastname name
    [DataMember]
    public string Lastname { get; set; }

    // Guest company name
    [DataMember]
    public string Company { get; set; }

    // Booked hotel room id
    [DataMember]
    public int RoomId { get; set; }

    // Booked hotel room name
    [DataMember]
    public string RoomName { get; set; }

    // Arriving date time
    [DataMember]
    public DateTime TimeIn { get; set; }

    // Date time when guest leaves hotel
    [DataMember]
    public DateTime TimeOut { get; set; }

    // Visitor hotel status (from HotelVisitorStatus)
    [DataMember]
    public int GuestStatus { get; set; }

    // Number of booked hotel rooms
    [DataMember]
    public int NumberOfRooms { get; set; }

    // Number of adults (old value)
    [DataMember]
    public int NumberOfAdults { get; set; }

    // Number of children (old value)
    [DataMember]
    public int NumberOfChildren { get; set; }

    // Guest comment
    [DataMember]
    public string Comment { get; set; }
}

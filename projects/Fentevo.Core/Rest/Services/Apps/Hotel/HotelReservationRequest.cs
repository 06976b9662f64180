using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;


namespace Fentevo.Rest.Services.Apps.Hotel
{
  /// <summary>
  /// Only ReservationId, Firstname and Lastname carry DataMember; TimeIn and TimeOut travel in
  /// data-contract form as text (TimeInJSON, TimeOutJSON). Every other member is carried only through XML.
  /// </summary>
  [XmlRoot]
  [DataContract]
  public class HotelReservationRequest
  {
    [XmlAttribute]
    [DataMember]
    public int ReservationId { get; set; }
    [XmlAttribute]
    public int ReservationGuestId { get; set; }
    /// <summary>
    /// TimeIn and TimeOut are non-nullable, so missing attributes become DateTime.MinValue.
    /// </summary>
    [XmlAttribute]
    public DateTime TimeIn { get; set; }

    /// <summary>
    /// TimeIn on the WCF layer's (020) JSON wire: "TimeIn" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "TimeIn")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string TimeInJSON
    {
        get => TimeIn.ToString("s");
        set => TimeIn = DateTime.Parse(value);
    }
    [XmlAttribute]
    public DateTime TimeOut { get; set; }

    /// <summary>
    /// TimeOut on the WCF layer's (020) JSON wire: "TimeOut" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "TimeOut")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string TimeOutJSON
    {
        get => TimeOut.ToString("s");
        set => TimeOut = DateTime.Parse(value);
    }
    [XmlAttribute]
    public ReservationGuestType GuestType { get; set; }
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
    public DocumentType Document { get; set; }
    [XmlAttribute]
    public string DocumentNumber { get; set; }
    [XmlAttribute]
    public int NumberOfRooms { get; set; }
    [XmlAttribute]
    public int NumberOfAdults { get; set; }
    [XmlAttribute]
    public int NumberOfChildren { get; set; }
    [XmlAttribute]
    public int ActiveVisitorId { get; set; }
    [XmlAttribute] 
    public int HotelRoomId { get; set; }
    [XmlAttribute]
    public string Comment { get; set; }
    [XmlAttribute]
    public bool ManualSendMail { get; set; }

    /// <summary>
    /// Sent as repeated ReservedRoomId elements, one per room, and left null if none are sent.
    /// </summary>
    [XmlElement]
    public List<int> ReservedRoomId { get; set; }
    [XmlElement]
    public List<HotelReservationGuest> ReservationGuests { get; set; }
    [XmlElement]
    public List<GuestCard> GuestCards { get; set; }
    [XmlElement]
    public List<ActiveVisitorService> GuestAdditionalServices { get; set; }

    public HotelReservationRequest() { }
  }
}

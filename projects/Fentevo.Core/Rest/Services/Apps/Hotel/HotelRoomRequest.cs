/*
 * XML request body for a hotel room. Scalar fields are attributes, most of them under lower
 * camel-case names, and the group ids are repeated groupId elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
    public class HotelRoomRequest
    {
    [XmlAttribute("roomId")]
    public int RoomId { get; set; }
    [XmlAttribute("placeId")]
    public int PlaceId { get; set; }
    [XmlAttribute]
    public int ReservationId { get; set; }
    [XmlAttribute("name")]
    public string Name { get; set; }
    [XmlAttribute("description")]
    public string Description { get; set; }
    [XmlAttribute("category")]
    public int Category { get; set; }
    [XmlAttribute("numberOfBeds")]
    public int NumberOfBeds { get; set; }
    [XmlAttribute("clasification")]
    public int Clasification { get; set; }
    [XmlAttribute("roomNumber")]
    public string RoomNumber { get; set; }
    /// <summary>
    /// ValidFrom, ValidTo and ReservationId use their property names as attribute names; if
    /// ValidFrom or ValidTo is missing, it stays DateTime.MinValue.
    /// </summary>
    [XmlAttribute]
    public DateTime ValidFrom { get; set; }
    [XmlAttribute]
    public DateTime ValidTo { get; set; }



    [XmlElement("groupId")]
    public List<int> GroupIds { get; set; }

    public HotelRoomRequest() { }
    
  }
}

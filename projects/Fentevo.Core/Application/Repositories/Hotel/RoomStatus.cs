/*
 * Pairs a hotel room id with its current room status, both written as XML attributes of the
 * element.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using System.Xml.Serialization;

namespace Fentevo.Application.Repositories.Hotel
{
  [XmlRoot]
  public class RoomStatus
  {
    [XmlAttribute]
    public int HotelRoomId { get; set; }
    [XmlAttribute]
    public HotelRoomStatus CurrentRoomStatus { get; set; }
  }
}

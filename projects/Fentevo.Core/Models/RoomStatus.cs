using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Models;

// Class wraps hotel room database object id and hotel room status
// This is used by ReportService.GetRoomStatusStateAt() - web service executes hotel report request
// for automatic hotel 3D models. This class is used to update/regenerate 3D models
[XmlRoot]
public class RoomStatus
{
    //  Original database object id
    [XmlAttribute]
    public int HotelRoomId { get; set; }

    // Current room status (now, real time present)
    [XmlAttribute]
    public HotelRoomStatus CurrentRoomStatus { get; set; }
}

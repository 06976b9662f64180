/*
 * XML reply for hotel room calls, returning one room, a list of rooms or room statuses, with -1 to
 * -3 as its failure Status values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
    public class HotelRoomResponse : ServiceResponseBase
    {
    public const int StatusInvalidLicense = -1;
    public const int StatusNoPlaceAvailible = -2;
    public const int StatusWrongConnectedPlaceType = -3;

    /// <summary>
    /// The constructor is empty, so Status and Message stay as the base class sets them.
    /// </summary>
    public HotelRoomResponse() { }

    [XmlElement]
    public HotelRoom SingleRoomDescription { get; set; }

    [XmlElement]
    public List<HotelRoom> RoomDescription { get; set; }

    [XmlElement]
    public List<RoomStatus> RoomStatuses { get; set; }
  }
}

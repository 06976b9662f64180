/*
 * Returns room data as XML: one room, a room list or room statuses, along with three negative
 * result codes. The lists get no constructor default, so they stay null unless set.
 */
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Application.Repositories.Hotel;

namespace Fentevo.Rest.Services.Apps.Hotel
{
    [XmlRoot]
    public class HotelRoomResponse : ServiceResponseBase
    {
        public const int StatusInvalidLicense = -1;
        public const int StatusNoPlaceAvailible = -2;
        public const int StatusWrongConnectedPlaceType = -3;

        [XmlElement]
        public HotelRoom SingleRoomDescription { get; set; }
        [XmlElement]
        public List<HotelRoom> RoomDescription { get; set; }
        [XmlElement]
        public List<RoomStatus> RoomStatuses { get; set; }
    }
}

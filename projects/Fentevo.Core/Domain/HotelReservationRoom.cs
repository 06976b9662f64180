/*
 * Join row pairing a reservation, through ReservationId, with one room, through RoomId. Both ids
 * and the key are stored and written as XML attributes.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DBTable()]
    public class HotelReservationRoom
    {
        public HotelReservationRoom()
        {
        }
        [PrimaryKey()][XmlAttribute()]
        public int Id { get; set; }
        [Property()][XmlAttribute()]
        public int ReservationId { get; set; }
        [Property()][XmlAttribute()]
        public int RoomId { get; set; }
        
    }
}

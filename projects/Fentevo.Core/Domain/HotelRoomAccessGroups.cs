/*
 * Join row that grants one access group to one hotel room by pairing HotelRoomId with
 * AccessGroupId. The table name is set explicitly.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DBTable(Table ="HotelRoomAccessGroups")]
    public class HotelRoomAccessGroups:FentevoObject
    {
        public HotelRoomAccessGroups()
        {
        }
        [XmlAttribute()] [Property()]
        public int HotelRoomId { get; set; }
        [XmlAttribute()] [Property()]
        public int AccessGroupId { get; set; }
    }
}

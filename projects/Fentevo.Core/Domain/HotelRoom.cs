/*
 * Describes a hotel room at a place, with category, bed count, classification and optional room
 * number. Its access groups are attached as a list of HotelRoomAccessGroups that has no mapper
 * tag.
 */
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Domain
{    
    [DBTable()]
    public class HotelRoom : FentevoObject
    {
        public HotelRoom()
        {
        }
        /// <summary>
        /// Name and Description are non-nullable only by annotation. On a new instance they are
        /// still null until assigned.
        /// </summary>
        [XmlAttribute()] [Property()]
        public string Name { get; set; } = null!;
        [XmlAttribute()] [Property()]
        public int PlaceId { get; set; }
        [XmlAttribute()] [Property()]
        public string Description { get; set; } = null!;
        [XmlAttribute()] [Property()]
        public int CategoryId { get; set; }
        [XmlAttribute()] [Property()]
        public int NumberOfBeds { get; set; }
        [XmlAttribute()] [Property()]
        public int Clasification { get; set; }
        [XmlAttribute()] [Property()]
        public string? RoomNumber { get; set; }
        /// <summary>
        /// Each HotelRoomAccessGroups item is written as a repeated element with no wrapper.
        /// </summary>
        [XmlElement()]
        public List<HotelRoomAccessGroups>? RoomGroups { get; set; }        
    }
}

/*
 * Carries a room to create or change, read from or written as XML only. Most attributes use
 * explicit lowercase names. ReservationId, ValidFrom and ValidTo keep the property name, so their
 * casing differs in the document.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using System;
using System.Collections.Generic;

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
        [XmlAttribute]
        public DateTime ValidFrom { get; set; }
        [XmlAttribute]
        public DateTime ValidTo { get; set; }
        /// <summary>
        /// Each group id is written as its own groupId element, with no wrapping list element.
        /// </summary>
        [XmlElement("groupId")]
        public List<int> GroupIds { get; set; }
    }
}

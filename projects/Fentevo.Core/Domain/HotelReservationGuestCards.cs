/*
 * Stores one card string and its GuestCardTypes value for a reservation guest, linked by
 * HotelReservationGuestId. DataMember is on every property, so DataContractSerializer writes all
 * four, alongside the XML attributes and mapper tags.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot()]
    [DBTable(Table="HotelReservationGuestCards")]
    [DataContract]
    public class HotelReservationGuestCards
    {
        [XmlAttribute()] [DataMember()][PrimaryKey()] public int Id { get; set; }
        [XmlAttribute()] [DataMember()][Property()] public int HotelReservationGuestId { get; set; }
        [XmlAttribute()] [DataMember()][Property()] public string? Card { get; set; }
        [XmlAttribute()] [DataMember()][Property()] public GuestCardTypes CardType { get; set; }
        
    }
}

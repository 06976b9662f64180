/*
 * Links a reservation guest (ReservationGuestId) to one additional service entry. Type is a
 * HotelAdditionalServiceType, and ObjectId is a plain integer stored beside it. All four
 * properties are written as XML attributes.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DBTable()]
    [XmlRoot()]
    public class HotelReservationGuestService
    {
        [XmlAttribute()][PrimaryKey()] public int Id { get; set; }
        [XmlAttribute()][Property()] public int ReservationGuestId { get; set; }
        [XmlAttribute()][Property()] public HotelAdditionalServiceType Type { get; set; }
        [XmlAttribute()][Property()] public int ObjectId { get; set; }
    }
}

/*
 * Records one meal chosen by a reservation guest for a date, place, interval and meal id. For data
 * contract serialization, Date itself is ignored. It is exposed through DateJSON under the name
 * "Date" as a culture-independent sortable string.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot()]
    [DataContract()]
    [DBTable()]
    public class HotelReservationGuestMeal
    {
        [XmlAttribute()] [DataMember()] [PrimaryKey()] public int Id { get; set; }
        [XmlAttribute()] [DataMember()] [Property()] public int ReservationGuestId { get; set; }
        [XmlAttribute()][Property(Column = "Date", ReservedKeyword = true)][IgnoreDataMember]
        public DateTime Date { get; set; }
        /// <summary>
        /// The getter formats with "s" as yyyy-MM-ddTHH:mm:ss, which drops fractional seconds and
        /// any time zone. The setter uses DateTime.Parse, which throws on null or unparseable text.
        /// </summary>
        [XmlIgnoreIgnoreAttribute()][DataMember(Name ="Date")] 
        public string? DateJSON { get { return Date.ToString("s"); } set { Date = DateTime.Parse(value!); } }
        [XmlAttribute()] [DataMember()] [Property()] public int PlaceId { get; set; }
        [XmlAttribute()] [DataMember()] [Property()] public int IntervalId { get; set; }
        [XmlAttribute()] [DataMember()] [Property()] public int MealId { get; set; }
    }

}

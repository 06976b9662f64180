/*
 * Stores a user's default meal for a place and interval: the menu group, schedule and menu
 * sequence number, and whether ordering happens automatically. It is keyed by its own Id without
 * the FentevoObject base and written to XML as attributes.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain.Lunch
{
    [DBTable]
    public class LunchUserDefaultMeal
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [Property]
        [XmlAttribute]
        public int UserId { get; set; }

        [Property]
        [XmlAttribute]
        public int PlaceId { get; set; }

        [Property]
        [XmlAttribute]
        public int IntervalId { get; set; }

        [Property]
        [XmlAttribute]
        public int MealGroupId { get; set; }

        [Property]
        [XmlAttribute]
        public bool AutomaticOrdering { get; set; }

        [Property]
        [XmlAttribute]
        public int ScheduleId { get; set; }

        [Property]
        [XmlAttribute]
        public int MenuSequenceNumber { get; set; }

        public LunchUserDefaultMeal()
        { }
    }
}

/*
 * Links a place and meal interval to a menu type, keyed by its own Id without the FentevoObject
 * base; each XML attribute takes its property's name.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Lunch
{
    [DBTable]
    public class LunchMenuGroup
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [Property]
        [XmlAttribute]
        public int PlaceId { get; set; }

        [Property]
        [XmlAttribute]
        public int IntervalId { get; set; }

        [Property]
        [XmlAttribute]
        public int MenuTypeId { get; set; }

        public LunchMenuGroup()
        { }
    }
}

/*
 * Names a menu type under a primary-key Id; it is stored through DomainMapper and written to XML
 * as attributes.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Lunch
{
    [DBTable]
    public class LunchMenuType
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [Property]
        [XmlAttribute]
        public string Name { get; set; }

        public LunchMenuType()
        { }
    }
}

/*
 * Holds one hour fund's totals for a user, written as XML attributes. The root element takes the
 * class name because XmlRoot has no name.
 */
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot]
    public class UserHourFundSum
    {
        [XmlAttribute]
        public int FundId { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Description { get; set; }
        [XmlAttribute]
        public int Count { get; set; }
        [XmlAttribute]
        public int Sum { get; set; }
        [XmlAttribute]
        public bool IsHandPrevious { get; set; }
        [XmlAttribute]
        public int HandPrevious { get; set; }
    }
}

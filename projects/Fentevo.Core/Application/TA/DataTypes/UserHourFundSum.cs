/*
 * Two plain XML records of per-item totals, each with an id, name, count and sum: UserHourFundSum
 * for an hour fund and UserTimeCutSum for a time cut. UserHourFundSum attributes take their
 * property names, so renames change its XML. UserTimeCutSum uses fixed names, including the
 * mixed-case timecutCount.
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

    [XmlRoot("usertimecutsum")]
    public class UserTimeCutSum
    {
        [XmlAttribute("timecutid")]
        public int TimeCutId { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("timecutsum")]
        public int TimeCutSum { get; set; }
        [XmlAttribute("timecutCount")]
        public int TimeCutCount { get; set; }
        [XmlAttribute("color")]
        public string Color { get; set; }

    }
}

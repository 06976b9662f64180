using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// A time-and-attendance rule tied to a keypad button and the days it applies on; the columns are the ones TARuleMap reads and writes.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class TARule
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute]
        [Property]
        public string Name { get; set; }

        [XmlAttribute]
        [Property]
        public int Button { get; set; }

        [XmlAttribute]
        [Property]
        public bool Monday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Tuesday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Wednesday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Thursday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Friday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Saturday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Sunday { get; set; }

        [XmlAttribute]
        [Property]
        public bool Holiday { get; set; }
    }
}

using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// A time-and-attendance interval of one user between a start and an end event; the columns are the ones TAIntervalMap reads and writes.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class TAInterval
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlIgnoreElement]
        [Property]
        public User Owner { get; set; }

        [XmlAttribute]
        [Property]
        public int EventStart { get; set; }

        [XmlAttribute]
        [Property]
        public int EventEnd { get; set; }

        [XmlAttribute]
        [Property]
        public int PlaceStart { get; set; }

        [XmlAttribute]
        [Property]
        public int PlaceEnd { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime TimeStart { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime TimeEnd { get; set; }
    }
}

using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// One leg of a user's drive route (from one passage to another, with its distance); the columns are the ones DriveRouteDataMap reads and writes.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class DriveRouteData
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute]
        [Property]
        public int DriveRouteId { get; set; }

        [XmlAttribute]
        [Property]
        public int FromPassageId { get; set; }

        [XmlAttribute]
        [Property]
        public string FromName { get; set; }

        [XmlAttribute]
        [Property]
        public int DestinationPassageId { get; set; }

        [XmlAttribute]
        [Property]
        public string DestinationName { get; set; }

        [XmlAttribute]
        [Property]
        public decimal Distance { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsDefault { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsByPublicTransport { get; set; }
    }
}

using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    /// <summary>
    /// A system trace entry (what the system did, when, and on which object); the columns are the ones SystemTraceMap reads and writes.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class SystemTrace
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute]
        [Property]
        public SystemTraceAction TraceAction { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime Time { get; set; }

        [XmlAttribute]
        [Property]
        public string Message { get; set; }

        [XmlAttribute]
        [Property]
        public int ObjectId { get; set; }

        [XmlAttribute]
        [Property]
        public ServiceTraceTypes TraceType { get; set; }

        [XmlAttribute]
        [Property]
        public int MasterId { get; set; }
    }
}

using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// A subunit of a department; the columns are the ones SubunitMap reads and writes.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class Subunit : FentevoObject
    {
        [XmlAttribute]
        [Property]
        public string Name { get; set; }

        [XmlAttribute]
        [Property]
        public string Code { get; set; }

        [XmlAttribute]
        [Property]
        public int DepartmentId { get; set; }
    }
}

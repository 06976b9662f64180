/*
 * XML envelope for SystemTrace records. The unnamed XmlRoot leaves the root named
 * SystemTraceWrapper, with one SystemTrace child per item.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot]
    public class SystemTraceWrapper
    {
        public SystemTraceWrapper()
        {
            listSystemTrace = new List<SystemTrace>();
        }

        [XmlElement("SystemTrace")]
        public List<SystemTrace> listSystemTrace { get; set; }
    }
}

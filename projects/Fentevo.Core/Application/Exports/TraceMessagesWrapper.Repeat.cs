/*
 * XML envelope for TraceMessage records: a TraceMessages root with one tracemessage element per
 * item directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TraceMessages")]
    public class TraceMessagesWrapper
    {
        public TraceMessagesWrapper()
        {
            listTraceMessages = new List<TraceMessage>();
        }

        [XmlElement("tracemessage")]
        public List<TraceMessage> listTraceMessages { get; set; }
    }
}

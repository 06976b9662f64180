/*
 * Wraps TraceMessage items as repeated lowercase tracemessage elements under a TraceMessages root;
 * the list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TraceMessages")]
  public class TraceMessagesWrapper
  {
    [XmlElement("tracemessage")]
    public List<TraceMessage> listTraceMessages { get; set; }

    public TraceMessagesWrapper()
    {
      listTraceMessages = new List<TraceMessage>();
    }
  }
}

/*
 * Wraps SystemTrace items as SystemTrace elements; XmlRoot has no name, so the root takes the
 * class name SystemTraceWrapper.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot()]
  public class SystemTraceWrapper
  {
    [XmlElement("SystemTrace")]
    public List<SystemTrace> listSystemTrace { get; set; }

    public SystemTraceWrapper()
    {
      listSystemTrace = new List<SystemTrace>();
    }
  }
}

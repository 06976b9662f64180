/*
 * Wraps TaTrace items as repeated TaTrace elements under a TaTraces root, starting empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TaTraces")]
  public class TaTraceWrapper
  {
    [XmlElement("TaTrace")]
    public List<TaTrace> listTaTraces { get; set; }

    public TaTraceWrapper()
    {
      listTaTraces = new List<TaTrace>();
    }
  }
}

/*
 * Wraps TaTraceDetail items as repeated TaTraceDetail elements under a TaTraceDetails root; the
 * constructor ensures a non-null list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TaTraceDetails")]
  public class TaTraceDetailWrapper
  {
    [XmlElement("TaTraceDetail")]
    public List<TaTraceDetail> listTaTraceDetails { get; set; }

    public TaTraceDetailWrapper()
    {
      listTaTraceDetails = new List<TaTraceDetail>();
    }
  }
}

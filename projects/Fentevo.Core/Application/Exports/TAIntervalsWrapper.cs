/*
 * Wraps TAInterval items, each written as a generic item element under a TAIntervals root; the
 * list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TAIntervals")]
  public class TAIntervalsWrapper
  {
    [XmlElement("item")]
    public List<TAInterval> listTAIntervals { get; set; }

    public TAIntervalsWrapper()
    {
      listTAIntervals = new List<TAInterval>();
    }
  }
}

/*
 * Wraps TADailySum items as repeated TADailySum elements under a TADailySums root, starting from
 * an empty list.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TADailySums")]
  public class TADailySumsWrapper
  {
    [XmlElement("TADailySum")]
    public List<TADailySum> listTADailySums { get; set; }

    public TADailySumsWrapper()
    {
      listTADailySums = new List<TADailySum>();
    }
  }
}

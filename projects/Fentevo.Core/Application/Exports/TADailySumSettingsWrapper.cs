/*
 * Wraps TADailySumSetting items as repeated TADailySumSetting elements under a TADailySumSettings
 * root; the list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TADailySumSettings")]
  public class TADailySumSettingsWrapper
  {
    [XmlElement("TADailySumSetting")]
    public List<TADailySumSetting> listTADailySumSettings { get; set; }

    public TADailySumSettingsWrapper()
    {
      listTADailySumSettings = new List<TADailySumSetting>();
    }
  }
}

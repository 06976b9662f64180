/*
 * XML envelope for TADailySumSetting records: a TADailySumSettings root with one TADailySumSetting
 * element per item directly beneath it. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TADailySumSettings")]
    public class TADailySumSettingsWrapper
    {
        public TADailySumSettingsWrapper()
        {
            listTADailySumSettings = new List<TADailySumSetting>();
        }

        [XmlElement("TADailySumSetting")]
        public List<TADailySumSetting> listTADailySumSettings { get; set; }
    }
}

/*
 * XML envelope for TADailySum records: a TADailySums root with one flat TADailySum element per
 * item. The list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TADailySums")]
    public class TADailySumsWrapper
    {
        public TADailySumsWrapper()
        {
            listTADailySums = new List<TADailySum>();
        }

        [XmlElement("TADailySum")]
        public List<TADailySum> listTADailySums { get; set; }
    }
}

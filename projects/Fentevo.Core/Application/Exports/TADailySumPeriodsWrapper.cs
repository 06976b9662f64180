/*
 * XML envelope for TADailySumPeriod records: a TADailySumPeriods root with one TADailySumPeriod
 * element per item directly beneath it. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TADailySumPeriods")]
    public class TADailySumPeriodsWrapper
    {
        public TADailySumPeriodsWrapper()
        {
            listTADailySumPeriods = new List<TADailySumPeriod>();
        }

        [XmlElement("TADailySumPeriod")]
        public List<TADailySumPeriod> listTADailySumPeriods { get; set; }
    }
}

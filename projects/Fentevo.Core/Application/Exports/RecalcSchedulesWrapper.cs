/*
 * XML envelope for RecalcSchedule records: a RecalcSchedules root holding flat recalcschedule
 * elements, one per item. The list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("RecalcSchedules")]
    public class RecalcSchedulesWrapper
    {
        public RecalcSchedulesWrapper()
        {
            listRecalcSchedules = new List<RecalcSchedule>();
        }

        [XmlElement("recalcschedule")]
        public List<RecalcSchedule> listRecalcSchedules { get; set; }
    }
}

/*
 * XML envelope for WorkObligationCalendarData records: a WorkObligationCalendarDatas root with one
 * WOCalendarData element per item directly beneath it and no inner list element. The list starts
 * empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorkObligationCalendarDatas")]
    public class WorkObligationCalendarDatasWrapper
    {
        public WorkObligationCalendarDatasWrapper()
        {
            listWorkObligationCalendarData = new List<WorkObligationCalendarData>();
        }

        [XmlElement("WOCalendarData")]
        public List<WorkObligationCalendarData> listWorkObligationCalendarData { get; set; }
    }
}

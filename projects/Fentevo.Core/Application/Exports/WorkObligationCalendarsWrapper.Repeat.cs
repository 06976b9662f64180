/*
 * XML envelope for WorkObligationCalendar records: a WorkObligationCalendars root with one
 * shortened WOCalendar element per item directly beneath it. The list starts empty, never null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorkObligationCalendars")]
    public class WorkObligationCalendarsWrapper
    {
        public WorkObligationCalendarsWrapper()
        {
            listWorkObligationCalendars = new List<WorkObligationCalendar>();
        }

        [XmlElement("WOCalendar")]
        public List<WorkObligationCalendar> listWorkObligationCalendars { get; set; }
    }
}

/*
 * Carries a calendar id for lookups, one calendar header and one data row; the editor service
 * reads WOCalendar in every changing call, and WOCalendarData on create and update.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.TA.WOCalendarsEditor
{
    [XmlRoot("WOCalendarsEditorRequest")]
    public class WOCalendarsEditorRequest
    {
        [XmlAttribute("ForCalendarId")]
        public int ForCalendarId { get; set; }
        [XmlElement("WOCalendar")]
        public WorkObligationCalendar WOCalendar { get; set; }
        [XmlElement("WOCalendarData")]
        public WorkObligationCalendarData WOCalendarData { get; set; }
    }

}

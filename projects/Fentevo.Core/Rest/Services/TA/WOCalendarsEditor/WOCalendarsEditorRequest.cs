/*
 * Request for the work obligation calendar editor, carrying a target calendar id as an attribute
 * plus one calendar and one calendar-data element.
 */
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.TA.WOCalendarsEditor
{
    [XmlRootAttribute(ElementName = "WOCalendarsEditorRequest")]
    public class WOCalendarsEditorRequest
    {
        public WOCalendarsEditorRequest()
        {
        }

        /// <summary>
        /// A missing attribute leaves 0.
        /// </summary>
        [XmlAttributeAttribute("ForCalendarId")]
        public int ForCalendarId { get; set; }

        [XmlElement("WOCalendar")]
        public WorkObligationCalendar WOCalendar { get; set; }

        [XmlElement("WOCalendarData")]
        public WorkObligationCalendarData WOCalendarData { get; set; }
    }
}

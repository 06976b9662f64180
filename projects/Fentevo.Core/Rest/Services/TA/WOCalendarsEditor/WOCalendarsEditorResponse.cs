/*
 * Response for the calendar editor: the constructor sets status 0 and "Success", and calendars and
 * their data go back as lists of repeated elements.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.WOCalendarsEditor
{
    [XmlRootAttribute(ElementName = "WOCalendarsEditorResponse")]
    public class WOCalendarsEditorResponse : ServiceResponseBase, IServiceResponse
    {
        public const int StatusInvalidModuleLicense = -4;
        public const int UnknownWorkObligation = -2;
        public const int WrongWorkObligation = -3;
        public const int InsufficientRights = -5;

        /// <summary>
        /// These hide the base class's Status and Message and are written as "status" and "message"
        /// elements; the constructor sets these declarations.
        /// </summary>
        [XmlElement("status")]
        public int Status { get; set; }

        [XmlElement("message")]
        public string Message { get; set; }

        public WOCalendarsEditorResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("WOCalendar")]
        public List<WorkObligationCalendar> WOCalendar { get; set; }

        [XmlElement("WOCalendarData")]
        public List<WorkObligationCalendarData> WOCalendarData { get; set; }
    }
}

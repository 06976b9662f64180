/*
 * Reports a calendar editor outcome as a status code, a message and lists of headers and data
 * rows; a new instance reads as 0 and "Success" until overwritten.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.WOCalendarsEditor
{
    [XmlRoot("WOCalendarsEditorResponse")]
    public class WOCalendarsEditorResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Declared with new to hide base members of the same name; together the codes run from 0
        /// for success down to -5 for a missing right.
        /// </summary>
        public new const int StatusSuccess = 0;
        public new const int StatusInvalidSession = -1;
        public new const int StatusInvalidModuleLicense = -4;

        public const int UnknownWorkObligation = -2;
        public const int WrongWorkObligation = -3;
        public const int InsufficientRights = -5;

        [XmlElement("status")]
        public int Status { get; set; }

        [XmlElement("message")]
        public string Message { get; set; }

        [XmlElement("WOCalendar")]
        public System.Collections.Generic.List<WorkObligationCalendar> WOCalendar { get; set; }

        [XmlElement("WOCalendarData")]
        public System.Collections.Generic.List<WorkObligationCalendarData> WOCalendarData { get; set; }

        public WOCalendarsEditorResponse()
        {
            this.Status = 0;
            this.Message = "Success";
        }

    }
}

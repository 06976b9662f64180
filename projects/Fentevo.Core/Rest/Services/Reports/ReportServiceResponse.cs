/*
 * XML response for report services. It returns a file name and url for a generated report,
 * automatic report definitions, or error report lines.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.Application.Reports.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Reports
{
    [XmlRoot("reports_response")]
    public class ReportServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Unlike most responses here, the constructor sets no Status or Message, so StatusOK is
        /// not applied automatically. The failure codes run from -1 to -8.
        /// </summary>
        public const int StatusOK = 0;
        public const int ExceptionDuringExecute = -1;
        public const int NotAllowed = -2;
        public const int ErrorInSQL = -3;
        public const int MissingReportDefinition = -4;
        public const int InsufficientRights = -5;
        public const int MissingParameters = -6;
        public const int ReportNotGenerated = -7;
        public const int MissingReportValues = -8;

        public ReportServiceResponse()
        {
        }

		[XmlElement("filename")]
		public string Filename { get; set; }
		[XmlElement("url")]
		public string url { get; set; }
        [XmlElement]
		public List<AutomaticReport> AutomaticReports { get; set; }
		[XmlElement]
		public List<TAErrorReportLine> ErrorReportValues { get; set; }
    }
}

/*
 * Defines the XML response for custom report calls: the base service response plus a customreports
 * element list, and three integer status values (0, -1, -2) for this response.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.CustumReport {
    [XmlRoot("custom_report_response")]
    public class CustomReportServiceResponse : Shared.Responses.ServiceResponseBase {
        /// <summary>
        /// These are mutable static fields, not constants, so any code that assigns them changes
        /// the value for every caller.
        /// </summary>
        public static int StatusOk = 0;
        public static int StatusInvalidLicens = -1;
        public static int InsufficientRights = -2;
        [XmlElement("customreports")]
        public List<CustomReport> CustomReportList { get; set; }
    }
}

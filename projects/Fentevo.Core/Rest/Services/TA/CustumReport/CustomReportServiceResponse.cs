/*
 * Response returning custom reports, each written as its own "customreports" element with no
 * wrapper.
 */
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.CustumReport
{
    [XmlRootAttribute(ElementName = "custom_report_response")]
    public class CustomReportServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Static fields rather than const, so they cannot serve as switch case labels; no
        /// constructor here sets Status or Message.
        /// </summary>
        public static int StatusOk = 0;
        public static int StatusInvalidLicens = -1;
        public static int InsufficientRights = -2;

        [XmlElement("customreports")]
        public List<CustomReport> CustomReportList { get; set; }
    }
}

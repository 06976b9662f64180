/*
 * XML request body for custom report calls, with the report id as an attribute and the report as a
 * "customreport" child element.
 */
using Fentevo.Domain.TA;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.CustumReport
{
    [XmlRootAttribute(ElementName = "custom_report_request")]
    public class CustomReportServiceRequest
    {
        [XmlAttributeAttribute("id")]
        public int Id { get; set; }

        [XmlElement("customreport")]
        public CustomReport CustomReport { get; set; }

        /// <summary>
        /// No name given, so the attribute is "UploadedTemplateName" in that exact case.
        /// </summary>
        [XmlAttributeAttribute()]
        public string UploadedTemplateName { get; set; }

        public CustomReportServiceRequest()
        {
            Id = 0;
        }
    }
}

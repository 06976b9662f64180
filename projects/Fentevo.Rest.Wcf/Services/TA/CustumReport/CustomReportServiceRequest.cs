/*
 * Defines the XML request body for custom report calls: a custom_report_request root with an id
 * attribute that starts at 0, an optional customreport element and an UploadedTemplateName
 * attribute.
 */
using Fentevo.Domain.TA;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.CustumReport {

    [XmlRoot("custom_report_request")]

    public class CustomReportServiceRequest {

        #region Constructors

        public CustomReportServiceRequest() {
            Id = 0;
        }

        #endregion

        #region Properties

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlElement("customreport")]
        public CustomReport CustomReport { get; set; }

        [XmlAttribute]
        public string UploadedTemplateName { get; set; }

        #endregion

    }
}

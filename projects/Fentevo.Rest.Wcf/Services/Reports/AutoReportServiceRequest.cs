/*
 * Carries an automatic report definition and its error, event and lunch filter definitions as
 * elements named after the properties, under an AutoReportServiceRequest root; elements left out
 * stay null.
 */
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Rest.Services.Reports
{
  [XmlRoot]
  public class AutoReportServiceRequest
  {
    [XmlElement]
    public AutomaticReport AutoReportDefinition { get; set; }

    [XmlElement]
    public ReportErrorFilters ErrorReportDefinition { get; set; }

        [XmlElement]
        public ReportEventFilters EventReportDefinition { get; set; }
        [XmlElement]
        public ReportLunchFilters LunchReportDefinition { get; set; }
    }
}

/*
 * XML request that bundles an automatic report definition, the error, event and lunch filter
 * definitions, and the report values as a nested ReportServiceRequest. No names are given, so the
 * root and the elements take the class and property names.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Models;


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

		[XmlElement]
		public ReportServiceRequest ReportValues { get; set; }

		public AutoReportServiceRequest()
		{
		}
	}
}

/*
 * XML request carrying an SQL report id and an sqlreport definition.
 */
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Reports
{
	[XmlRoot("sqlreport_request")]
	public class SQLReportRequest 
	{
		[XmlElement("id")]
		public int id { get; set; }
        [XmlElement("sqlreport")]
        public SQLReport SQLReport { get; set; }

		public SQLReportRequest () { }
	}
}

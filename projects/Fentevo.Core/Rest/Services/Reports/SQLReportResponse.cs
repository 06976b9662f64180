/*
 * XML response returning SQL reports, a file name and a url, with one custom code for insufficient
 * rights.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Reports
{
	[XmlRoot("sqlreport_response")]
	public class SQLReportResponse : ServiceResponseBase
	{
		public const int InsufficientRights = -2;

		public SQLReportResponse ()
		{
			base.Status = 0;
			base.Message = "Success";
			// The chained assignment starts both Filename and url as empty strings rather than
			// null.
			this.Filename = this.url = "";
		}

		[XmlElement("sqlreport")]
		public List<SQLReport> SQLReport { get; set; }

		[XmlElement("filename")]
		public string Filename { get; set; }

		[XmlElement("url")]
		public string url { get; set; }
	}
}

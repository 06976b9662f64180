/*
 * XML response listing key manager controllers as repeated keymanagercontroller elements. The
 * constructor leaves Status and Message as the base type sets them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Reports
{

[XmlRoot("reports_keymanager_response")]
	public class ReportServiceKeyManagerResponse : ServiceResponseBase
	{
		[XmlElement("keymanagercontroller")]
		public List<KeyManagerController> KeyManagerControllers { get; set; }

		public ReportServiceKeyManagerResponse(){}
	}
}

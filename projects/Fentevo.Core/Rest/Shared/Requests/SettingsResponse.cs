/*
 * Defines the XML settings response, which returns tabs as repeated `tab` elements. The
 * constructor defaults it to 0/"Success".
 */
using System.Collections.Generic;

using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.Requests
{
	[XmlRoot("settings_response")]
	public class SettingsResponse : ServiceResponseBase, IServiceResponse
	{
		public SettingsResponse()
		{
			Status = 0;
			Message = "Success";
		}
		#region Elements

		[XmlElement("tab")]
		public List<SettingsTab> SettingsTabs { get; set; }

		#endregion
	}
}

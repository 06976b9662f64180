/*
 * XML response listing the supported controller types as repeated devicedescriptor elements. The
 * constructor presets Status 0 and Message "Success".
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PelmeRia;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_controllertypesresponse")]
	public class HardwareServiceControllerTypesResponse : ServiceResponseBase
	{
		public HardwareServiceControllerTypesResponse()
		{
			base.Status = 0;
			base.Message = "Success";
		}

		[XmlElement("devicedescriptor")]
		public List<DeviceDescriptor> SupportedControllerTypes { get; set; }
	}
}

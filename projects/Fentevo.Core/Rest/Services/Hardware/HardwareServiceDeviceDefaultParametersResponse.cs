/*
 * XML response carrying a device's default parameters as a whole XmlDocument rather than as typed
 * members. The constructor presets Status 0 and Message "Success".
 */
using System.Xml.Serialization;
using PelmeRia;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_devicedefaultparameterlistresponse")]
	public class HardwareServiceDeviceDefaultParametersResponse : ServiceResponseBase
	{
		public HardwareServiceDeviceDefaultParametersResponse()
		{
			base.Status = 0;
			base.Message = "Success";
		}

		[XmlElement("devicedefaultparameters")]
		public System.Xml.XmlDocument DeviceDefaultParameters { get; set; }
	}
}

/*
 * XML response listing the supported reader types as supportedreadertypes elements. The
 * constructor presets Status 0 and Message "Success".
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PelmeRia;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_readertypesresponse")]
	public class HardwareServiceReaderTypesResponse : ServiceResponseBase
	{
		public HardwareServiceReaderTypesResponse()
		{
			base.Status = 0;
			base.Message = "Success";
		}

		[XmlElement("supportedreadertypes")]
		public List<ReaderType> SupportedReaderTypes { get; set; }
	}
}

/*
 * XML response for fingerprint operations, carrying a task id, a finger template, the controller
 * it concerns and that controller's full list of data items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using PelmeRia.Manager;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_fingerprint_response")]
	public class HardwareFingerprintResponse : ServiceResponseBase
	{
		/// <summary>
		/// These two codes are negative values that other response types use with other meanings,
		/// such as -2 in HardwareServiceResponse, so read Status against the type that sent it.
		/// </summary>
		public const int FingertemplateDoesntExists = -1;
		public const int FingertemplateAlreadyExists = -2;
		public HardwareFingerprintResponse()
		{
		}
		public HardwareFingerprintResponse(FingerTemplate template)
		{
			Template = template;
		}

		[XmlElement]
		public int TaskId { get; set; }
		[XmlElement("fingertemplate")]
		public Fentevo.Domain.FingerTemplate Template { get; set; }

		[XmlElement]
		public Fentevo.Domain.Controller FingerController { get; set; }

		[XmlElement]
		public List<PelmeRia.FentevoDataItem> FullFingerControllerData { get; set; }
	}
}

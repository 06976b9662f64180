/*
 * XML request for a fingerprint operation, carrying an isClientEnroll attribute, an optional list
 * of place ids and a finger template element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_fingerprint_request")]
	public class HardwareFingerprintRequest
	{
		public HardwareFingerprintRequest()
		{
			this.PlaceIdList = null;
		}

		
		[XmlAttribute]
		public bool isClientEnroll { get; set; }
		
		/// <summary>
		/// Each id is sent as its own placeidlist element with no wrapper, and the list stays null
		/// when none are sent.
		/// </summary>
		[XmlElement("placeidlist")]
		public List<int> PlaceIdList { get; set; }

		[XmlElement("fingertemplate")]
		public Fentevo.Domain.FingerTemplate Template { get; set; }
	}
}

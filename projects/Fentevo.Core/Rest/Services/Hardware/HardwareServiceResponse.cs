/*
 * XML response for hardware operations. It returns an id, communication lines, discovered lines
 * and controllers, readers, parameter lists for communications, controllers and readers, hotel
 * kits, and two key attributes. The constructor presets Status 0 and Message "Success".
 * StatusError is 1, and every other custom code is negative.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using PelmeRia.Manager;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_response")]
	public class HardwareServiceResponse : ServiceResponseBase
	{
		// custom status codes
		public const int StatusInvalidReaderType = -2;
		public const int StatusNameEmpty = -3;
		public const int StatusParentControlerWrong = -4;
		public const int StatusInvalidControllerType = -5;
		public const int StatusParentCommunicationWrong = -6;
		public const int StatusInvalidCommunicationType = -7;
		public const int StatusInvalidControllerId = -8;
		public const int StatusInvalidReaderId = -9;
		public const int StatusNoDefaultFingerReader = -10;
		public const int StatusInvalidCommunicationParameters = -11;
		public const int StatusInvalidControllerParameters = -12;
		public const int StatusInvalidReaderParameters = -13;
		public const int StatusConnectionIsBeingUsed = -14;
		public const int StatusControllerAddressIsInUse = -15;
		public const int StatusReaderNumberIsInUse = -16;
		public const int InsufficientRights = -17;
		public const int V7ControllerOnV9Comm = -18;
		public const int StatusProtocolAddressInUse = -19;
		public const int StatusFingerEnrollStarted = -20;
		public const int StatusError = 1;

		public HardwareServiceResponse()
		{
			this.Status = 0;
			this.Message = "Success";
		}

		[XmlElement("id")]
		public int Id { get; set; }

		[XmlElement("commline")]
		public List<Communication> CommLines { get; set; }

		/// <summary>
		/// These two members are public fields rather than properties. XmlSerializer still writes
		/// them, as repeated discommline and discontroller elements.
		/// </summary>
		[XmlElement("discommline")]
		public List<PelmeRiaDiscoveryCommunicationLine> DiscoveredCommLines;

		[XmlElement("discontroller")]
		public List<PelmeRiaDiscoveryController> DiscoveredControllers;

		[XmlElement("reader")]
		public List<Reader> Readers { get; set; }

		[XmlElement("parameter")]
		public List<CommunicationParameter> Parameters { get; set; }

		[XmlElement("controllerparam")]
		public List<ControllerParameter> ControllerParameters { get; set; }

		[XmlElement("readerparam")]
		public List<ReaderParameter> ReaderParameters { get; set; }

		[XmlElement("hotelkits")]
		public List<PelmeRia.HardwareKits> HotelKits { get; set; }

		[XmlAttribute]
		public string CustomV9CommunicationKey { get; set; }

		[XmlAttribute]
		public string EncryptionKey { get; set; }
	}
}

/*
 * XML request shared by hardware operations. It names a device by id, name and type, carries
 * keyword and value parameter pairs that GetValue reads, and lists connected passages with their
 * reader settings. Keywords and Values are parallel lists matched by position, so the n-th value
 * belongs to the n-th keyword. ConnectedPassage describes one passagename element: its text is the
 * passage name and its attributes hold the reader setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Hardware
{
	[XmlRoot("hardware_request")]
	public class HardwareServiceRequest
	{

		/// <summary>
		/// Defaults to true, so restartFENVIRO applies unless the request sends false.
		/// </summary>
		[XmlElement("restartFENVIRO")]
		public bool RestartFENVIRO { get; set; } = true;
		public HardwareServiceRequest()
		{
			this.ReplaceParams = false;
		}

		[XmlElement("id")]
		public int Id { get; set; }
		[XmlElement("name")]
		public string Name { get; set; }
		[XmlElement("type")]
		public string Type { get; set; }

		[XmlElement("keyword")]
		public List<string> Keywords { get; set; }
		[XmlElement("value")]
		public List<string> Values { get; set; }
		[XmlAttribute("replaceparams")]
		public bool ReplaceParams { get; set; }
		[XmlAttribute("addallreaders")]
		public bool AddAllReaders { get; set; }

		[XmlElement("devicetype")]
		public string DeviceType { get; set; }

		[XmlElement("devicenumber")]
		public int DeviceNumber { get; set; }
		/// <summary>
		/// Each passagename element becomes one ConnectedPassage, with no wrapping element.
		/// </summary>
		[XmlElement("passagename")]
		public List<ConnectedPassage> ConnectedPassages { get; set; }

		[XmlElement("basicSettings")]
		public bool BasicSettings { get; set; }

		[XmlElement]
		public string PublicKeyXml { get; set; }

		/// <summary>
		/// Finds the keyword with IndexOf, so when a keyword appears twice only the first one
		/// counts. Returns null when the keyword is missing or has no value at that position. For
		/// example, keywords [a, b] with values [1] give null for b, because index 1 is not below
		/// Count 1. Both lists must be set before this is called.
		/// </summary>
		public string GetValue(string keyword)
		{
			int index = this.Keywords.IndexOf(keyword);
			if (index < 0 || index >= this.Values.Count)
			{
				return null;
			}
			return this.Values[index];
		}
	}

	public class ConnectedPassage
	{
		[XmlAttribute("passageadd")]
		public bool PassageAdd { get; set; }
		/// <summary>
		/// The passage name is the element's text content, while every other ConnectedPassage
		/// member is an attribute.
		/// </summary>
		[XmlText]
		
		public string PassageName { get; set; }
		[XmlAttribute("passageista")]
		public bool PassageIsTA { get; set; }
		[XmlAttribute("readername")]
		public string ReaderName { get; set; }
		[XmlAttribute("readernumber")]
		public int ReaderNumber { get; set; }
		[XmlAttribute("readerinvert")]
		public bool ReaderInvert { get; set; }
		[XmlAttribute("readerdoor")]
		public int ReaderDoor { get; set; }
		[XmlAttribute("readerinput")]
		public int ReaderInput { get; set; }
		[XmlAttribute("readerdirection")]
		public PelmeRia.ReaderDirection ReaderDirection { get; set; }
		[XmlAttribute("readertype")]
		public PelmeRia.ReaderType ReaderType { get; set; }
		[XmlAttribute("readeraddress")]
		public int ReaderAddress { get; set; }
		[XmlAttribute("readerparameter0")]
		public int ReaderParameter0 { get; set; }
		[XmlAttribute("readerparameter1")]
		public int ReaderParameter1 { get; set; }
		[XmlAttribute]
		public int ConnectedPassageId { get; set; }
		[XmlAttribute]
		public bool hasBluetooth { get; set; }
		[XmlAttribute]
		public string BluetoothDeviceName { get; set; }
		public ConnectedPassage()
		{

		}
	}
}

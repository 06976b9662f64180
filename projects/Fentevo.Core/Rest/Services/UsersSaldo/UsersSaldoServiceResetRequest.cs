/*
 * Defines the XML reset request: a year and month as attributes, plus repeated `userid` and
 * `saldopropertyname` elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.UsersSaldo
{
	[XmlRoot("userssaldoreset_request")]
	public class UsersSaldoServiceResetRequest
	{
		[XmlAttribute("id")]
		public int Id { get; set; }

		[XmlAttribute("foryear")]
		public int ForYear { get; set; }

		[XmlAttribute("month")]
		public int Month { get; set; }

		/// <summary>
		/// Both lists are written as repeated sibling elements. If none are sent, the list is empty
		/// or null, depending on the serializer.
		/// </summary>
		[XmlElement("userid")]
		public List<int> UserIds { get; set; }

		[XmlElement("saldopropertyname")]
		public List<string> SaldoPropertyNames { get; set; }
	}
}

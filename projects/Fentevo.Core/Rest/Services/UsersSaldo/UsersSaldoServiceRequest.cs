/*
 * Defines the XML request for user saldo records. It sends the records as repeated `usersaldo`
 * elements, plus a set of boolean attribute flags. Any flag attribute that is left out reads as
 * false.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.UsersSaldo
{
	[XmlRoot("userssaldo_request")]
	public class UsersSaldoServiceRequest
	{
		[XmlAttribute("id")]
		public int Id { get; set; }

		[XmlElement("usersaldo")]
		public List<UserSaldo> UserSaldo { get; set; }

		[XmlAttribute("isleave")]
		public bool isLeave { get; set; }

		[XmlAttribute("isoldleave")]
		public bool isOldLeave { get; set; }

		[XmlAttribute("istotalleave")]
		public bool isTotalLeave { get; set; }

		[XmlAttribute("ismaxplus")]
		public bool isMaxPlus { get; set; }

		/// <summary>
		/// With no name given, the attribute is named after the property, in mixed case. This
		/// differs from the lowercase attribute names around it, so clients must match it exactly.
		/// </summary>
		[XmlAttribute]
		public bool isMaxMonthyPlus { get; set; }

		[XmlAttribute("iscannegativeplus")]
		public bool isCanNegativePlus { get; set; }

		/// <summary>
		/// Same naming rule: the attribute is `isEnableSaldoTransferCut`.
		/// </summary>
		[XmlAttribute]
		public bool isEnableSaldoTransferCut { get; set; }

		[XmlAttribute("ismaxovertime")]
		public bool isMaxOvertime { get; set; }

		[XmlAttribute("ismaxstimulation")]
		public bool isMaxStimulation { get; set; }

		/// <summary>
		/// Same naming rule: the attribute is `isAllowedOldLeaveAfterExpired`.
		/// </summary>
		[XmlAttribute]
		public bool isAllowedOldLeaveAfterExpired { get; set; }
	}
}

/*
 * Describes one person's row in a presence monitor: identity, department, whether they are
 * present, in house or working remotely, their last interval and the statistic for their day. Each
 * property is marked for both XML attributes and data-contract members.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
	public class TAPresentMonitorItem
	{
		[XmlAttribute("userid")]
		[DataMember]
		public int UserId { get; set; }

		[XmlAttribute("lastname")]
		[DataMember]
		public string Lastname { get; set; }

		/// <summary>
		/// The XML attribute for the first name is "name", not "firstname".
		/// </summary>
		[XmlAttribute("name")]
		[DataMember]
		public string Firstname { get; set; }

		[XmlAttribute("departmentid")]
		[DataMember]
		public int DepartmentId { get; set; }

		/// <summary>
		/// The attribute is called "departmentGroupName" and is mixed case, unlike its neighbours.
		/// XML names are case-sensitive, so readers must match it exactly.
		/// </summary>
		[XmlAttribute("departmentGroupName")]
		[DataMember]
		public string DepartmentName { get; set; }

		[XmlAttribute("ispresent")]
		[DataMember]
		public bool IsPresent { get; set; }

		[XmlAttribute("isinhouse")]
		[DataMember]
		public bool IsInHouse { get; set; }

		/// <summary>
		/// With no explicit name, the attribute is written as "IsRemoteWork", the property's own
		/// casing.
		/// </summary>
		[XmlAttribute]
		[DataMember]
		public bool IsRemoteWork { get; set; }

		[XmlAttribute("lastintervaltime")]
		[DataMember]
		public DateTime LastIntervalTime { get; set; }

		[XmlAttribute("lastintervalname")]
		[DataMember]
		public string LastIntervalName { get; set; }

		[XmlAttribute("daystatisticname")]
		[DataMember]
		public string DayStatisticName { get; set; }

		[XmlAttribute("daystatisticiconurl")]
		[DataMember]
		public string DayStatisticIconUrl { get; set; }
	}
}

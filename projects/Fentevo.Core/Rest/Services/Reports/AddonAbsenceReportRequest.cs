/*
 * XML request for an absence report. It gives a report type, document name and output format, then
 * filters on user, dates, times, duration, text fields, recipients, actions and department, with
 * sorting set by OrderBy and Desc. The date, time and duration filters are nullable, so a missing
 * element can be told apart from zero or a default date.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
// ReSharper disable MemberCanBeProtected.Global

namespace Fentevo.Rest.Services.Reports
{
	[XmlRoot("addon_absence_request")]
	public class AddonAbsenceReportRequest
	{
		#region Constructors
		public AddonAbsenceReportRequest()
		{
			// Because the list starts empty, FilterActions is not null on a new or deserialized
			// request even when no filteraction element is sent.
			this.FilterActions = new List<AnnounceStatus>();
		}
		#endregion

		#region Properties

		[XmlAttribute("type")]
		public int ReportType { get; set; }

		[XmlAttribute("name")]
		public string DocumentName { get; set; }

		[XmlElement("outputformat")]
		public FileFormat OutputFormat{ get; set; }
		[XmlElement("filteruser")]
		public string FilterUser { get; set; }
		[XmlElement("filterleavedays")]
		public int FilterLeaveDays { get; set; }
		[XmlElement("filterdaterequested")]
		public DateTime? FilterDateRequested { get; set; }
		[XmlElement("filterdatefrom")]
		public DateTime? FilterDateFrom { get; set; }
		[XmlElement("filterdateto")]
		public DateTime? FilterDateTo { get; set; }
		[XmlElement("filtertimefrom")]
		public int? FilterTimeFrom { get; set; }
		[XmlElement("filtertimeto")]
		public int? FilterTimeTo { get; set; }
		[XmlElement("filterduration")]
		public int? FilterDuration { get; set; }
		[XmlElement("filtertype")]
		public string FilterType { get; set; }
		[XmlElement("filtercomment")]
		public string FilterComment { get; set; }
		[XmlElement("filterprocessedcomment")]
		public string FilterProcessedComment { get; set; }
		[XmlElement("filternotes")]
		public string FilterNotes { get; set; }
		[XmlElement("filterrecipients")]
		public string FilterRecipients { get; set; }
		/// <summary>
		/// Each filteraction element adds one AnnounceStatus, with no wrapping element.
		/// </summary>
		[XmlElement("filteraction")]
		public List<AnnounceStatus> FilterActions { get; set; }
		[XmlElement("filterpuser")]
		public string FilterPUser { get; set; }
		/// <summary>
		/// XmlElement without a name uses the property name, so this element and the ones below
		/// appear as FilterRplUser, OnlyUsersWithAnnounces and so on.
		/// </summary>
		[XmlElement]
		public string FilterRplUser { get; set; }
		[XmlElement]
		public bool OnlyUsersWithAnnounces { get; set; }
		[XmlElement]
		public bool OnlyConfirmedAnnounces { get; set; }
		[XmlElement]
		public string FilterDepartment { get; set; }

		[XmlElement]
		public string OrderBy { get; set; }

		[XmlElement]
		public bool Desc { get; set; }

		#endregion Properties
	}
}

/*
 * XML request describing one report run. It holds a type and name, a time range, lists of user,
 * place, event type and visitor ids, error filters, many display switches and an output format.
 * The lists are written as repeated elements with no wrapper, and most switches are attributes on
 * the root. Clone returns a copy whose id lists can change without touching the source, and
 * ICloneable.Clone forwards to it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Models;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Reports
{
	[XmlRoot("reports_request")]
	public class ReportServiceRequest : ICloneable
	{
		[XmlAttribute("type")]
		public int ReportType
		{
			get;
			set;
		}

		[XmlAttribute("name")]
		public string DocumentName
		{
			get;
			set;
		}

		[XmlElement("fromtime")]
		public DateTime FromTime
		{
			get;
			set;
		}

		[XmlElement("totime")]
		public DateTime ToTime
		{
			get;
			set;
		}

		[XmlElement("userid")]
		public List<int> UserIds
		{
			get;
			set;
		}

		[XmlElement("placeid")]
		public List<int> PlaceIds
		{
			get;
			set;
		}

		[XmlElement("eventtypeiditem")]
		public List<int> EventTypes
		{
			get;
			set;
		}

		[XmlElement("visitorid")]
		public List<int> VisitorIds
		{
			get;
			set;
		}

		[XmlElement("timetableid")]
		public int TimetableId
		{
			get;
			set;
		}

		[XmlElement]
		public int CalendarId { get; set; }

		[XmlElement("errorfilters")]
		public ReportErrorFilters ErrorFilters
		{
			get;
			set;
		}

		[XmlAttribute("reportsubintervals")]
		public bool ReportSubintervals
		{
			get;
			set;
		}

		[XmlAttribute("customreportid")]
		public int CustomReportId
		{
			get;
			set;
		}

		[XmlAttribute("showeventtimes")]
		public bool ShowEventTimes
		{
			get;
			set;
		}

		[XmlAttribute("showdailysums")]
		public bool ShowDailySums
		{
			get;
			set;
		}

		[XmlAttribute("showstatisticsums")]
		public bool ShowStatisticSums
		{
			get;
			set;
		}

		[XmlAttribute("showtimecutsums")]
		public bool ShowTimecutSums
		{
			get;
			set;
		}

		[XmlAttribute("predictworktime")]
		public bool PredictWorktime
		{
			get;
			set;
		}

		[XmlAttribute("departmentcode")]
		public string DepartmentCode
		{
			get;
			set;
		}

		/// <summary>
		/// The XML names differ from the property names: betweentimefrom maps to BetweenFromTime,
		/// and betweentimeto maps to BetweenEndTime.
		/// </summary>
		[XmlElement("betweentimefrom")]
		public int BetweenFromTime
		{
			get;
			set;
		}

		[XmlElement("betweentimeto")]
		public int BetweenEndTime
		{
			get;
			set;
		}

		[XmlElement("filterbylistid")]
		public int FilterByListId { get; set; }

		[XmlElement("parameters")]
		public string Parameters
		{
			get;set;
		}
		[XmlElement]
		public FileFormat OutputFormat { get; set; }
		[XmlElement]
		public int MaxPasses { get; set; }
		[XmlElement]
		public bool UseTimeDifference { get; set; }
		[XmlElement]
		public int TimeDifferenceLimit { get; set; }
		[XmlElement]
		public bool ShowEntryExitErrors { get; set; }

		[XmlAttribute]
		public bool ShowLegend { get; set; }
		[XmlAttribute]
		public bool ShowHourFundSums { get; set; }
		[XmlAttribute]
		public bool BreakPageAfterUser { get; set; }
		[XmlAttribute]
		public bool ShowActualWork { get; set; }
		[XmlAttribute]
		public bool ShowCustomField1 { get; set; }
		/// <summary>
		/// This is a single UserId attribute, separate from the UserIds list of userid elements.
		/// </summary>
		[XmlAttribute]
		public int UserId { get; set; }
		[XmlAttribute]
		public bool ShowDays { get; set; }
		[XmlAttribute]
		public bool ShowUserData { get; set; }
		[XmlAttribute]
		public bool ShowPeriodSum { get; set; }
		[XmlAttribute]
		public bool ShowTimetables { get; set; }
		[XmlAttribute]
		public bool ShowAbsence { get; set; }
		[XmlAttribute]
		public bool ShowSickness { get; set; }
		[XmlAttribute]
		public bool ShowWorkObligation { get; set; }
		[XmlAttribute]
		public bool ShowNotes { get; set; }
		[XmlAttribute]
		public bool ShowTimeCuts { get; set; }
		[XmlElement]
		public int TravelOrderId { get; set; }

		/// <summary>
		/// MemberwiseClone copies every field shallowly, so strings and nested objects are shared
		/// with the source. The four id lists are then rebuilt, so edits to the copy's lists leave
		/// the source unchanged. ErrorFilters is set to null rather than shared, so a clone carries
		/// no error filters. All four lists must be non-null, because the List constructor throws
		/// ArgumentNullException on null.
		/// </summary>
		public ReportServiceRequest Clone()
		{
			var newInstance = (ReportServiceRequest)MemberwiseClone();
			newInstance.UserIds = new List<int>(UserIds);
			newInstance.PlaceIds = new List<int>(PlaceIds);
			newInstance.EventTypes = new List<int>(EventTypes);
			newInstance.VisitorIds = new List<int>(VisitorIds);
			newInstance.ErrorFilters = null;
			return newInstance;
		}

		/// <summary>
		/// This is an explicit interface member, so code holding only an ICloneable gets the same
		/// copy with rebuilt lists as a typed call.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}

/*
 * Defines the XML layout of an import document for XmlSerializer: a root object with nine child
 * containers, most of which wrap a list of domain items such as intervals, timetables, reports,
 * statistics and icons. On write, the serializer turns each container into a named child element
 * and each list item into a repeated element inside it. On read, it rebuilds the same tree. The
 * list constructors create empty lists, so an object built in code can be filled and written
 * without null checks.
 */
using Fentevo.Domain;
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports.TA
{
	[XmlRoot("FentevoImport")]
	public class FentevoImportWrapper
	{
		public FentevoImportWrapper()
		{
			IntervalsWrapper = new IntervalsWrapper();
			TimetablesWrapper = new TimetablesWrapper();
			TimetableIntervalsWrapper = new TimetableIntervalsWrapper();
			TADailySumSettingsWrapper = new TADailySumSettingsWrapper();
			TimetableTADailySumSettingsWrapper = new TimetableTADailySumSettingsWrapper();
			CustomReportWrapper = new CustomReportsWrapper();
			statiGroupsWrapper = new StatisticsGroupsWrapper();
			statisticsWrapper = new StatisticsWrapper();
			iconsWrapper = new IconsWrapper();
			// On read, XmlSerializer runs this constructor before it applies the XML values. So
			// this configured version stays only when the document has no exportVersion attribute.
			exportVersion = Managers.CodeksConfigManager.RequiredV7ExportVersion.ToString();
		}

		[XmlElement("Intervals")]
		public IntervalsWrapper IntervalsWrapper { get; set; }

		[XmlElement("TimeTables")]
		public TimetablesWrapper TimetablesWrapper { get; set; }

		[XmlElement("TimetableIntervals")]
		public TimetableIntervalsWrapper TimetableIntervalsWrapper { get; set; }

		[XmlElement("TADailySumSettings")]
		public TADailySumSettingsWrapper TADailySumSettingsWrapper { get; set; }

		[XmlElement("TimetableTADailySumSettings")]
		public TimetableTADailySumSettingsWrapper TimetableTADailySumSettingsWrapper { get; set; }

		[XmlElement("CustomReports")]
		public CustomReportsWrapper CustomReportWrapper { get; set; }

		/// <summary>
		/// These element names are lower-case, unlike the sibling containers. XML names are
		/// case-sensitive, so incoming files must use exactly this spelling.
		/// </summary>
		[XmlElement("statisticsgroups")]
		public StatisticsGroupsWrapper statiGroupsWrapper { get; set; }

		[XmlElement("statistics")]
		public StatisticsWrapper statisticsWrapper { get; set; }

		[XmlElement("statisticicons")]
		public IconsWrapper iconsWrapper { get; set; }


		/// <summary>
		/// No name is given, so the property name becomes the attribute name on the root element.
		/// </summary>
		[XmlAttribute]
		public string exportVersion { get; set; }
	}

	/// <summary>
	/// XmlRoot takes effect only when this type is serialized on its own. Nested under the root,
	/// the parent's XmlElement name is used instead.
	/// </summary>
	[XmlRoot("Intervals")]
	public class IntervalsWrapper
	{
		public IntervalsWrapper()
		{
			listIntervals = new List<Interval>();
		}

		/// <summary>
		/// XmlElement on a list writes each item as a sibling interval element directly under
		/// Intervals, with no extra array element between them.
		/// </summary>
		[XmlElement("interval")]
		public List<Interval> listIntervals { get; set; }
	}

	[XmlRoot("TimeTables")]
	public class TimetablesWrapper
	{
		public TimetablesWrapper()
		{
			listTimetables = new List<Timetable>();
		}

		[XmlElement("timetable")]
		public List<Timetable> listTimetables { get; set; }
	}

	[XmlRoot("TimetableIntervals")]
	public class TimetableIntervalsWrapper
	{
		public TimetableIntervalsWrapper()
		{
			listTimetableIntervals = new List<TimetableInterval>();
		}

		[XmlElement("timetableinterval")]
		public List<TimetableInterval> listTimetableIntervals { get; set; }
	}


	[XmlRoot("CustomReports")]
	public class CustomReportsWrapper
	{
		public CustomReportsWrapper()
		{
			listCustomReports = new List<CustomReport>();
		}

		[XmlElement("customreport")]
		public List<CustomReport> listCustomReports { get; set; }
	}

	[XmlRoot("statisticsgroups")]
	public class StatisticsGroupsWrapper
	{
		public StatisticsGroupsWrapper()
		{
			listStatGroups = new List<StatisticsGroup>();
		}

		[XmlElement("StatisticsGroup")]
		public List<StatisticsGroup> listStatGroups { get; set; }
	}

	[XmlRoot("statistics")]
	public class StatisticsWrapper
	{
		public StatisticsWrapper()
		{
			listStatistics = new List<Domain.Statistic>();
		}
		[XmlElement("statistic")]
		public List<Domain.Statistic> listStatistics { get; set; }
	}

	[XmlRoot("statisticicons")]
	public class IconsWrapper
	{
		public IconsWrapper()
		{
			listIcons = new List<IconWrapper>();
		}

		[XmlElement("icon")]
		public List<IconWrapper> listIcons { get; set; }
	}
	/// <summary>
	/// Both fields are plain strings, and a missing child element leaves its property null after
	/// reading.
	/// </summary>
	[XmlRoot("icon")]
	public class IconWrapper
	{
		[XmlElement("iconname")]
		public string iconName { get; set; }

		[XmlElement("iconfile")]
		public string iconFile { get; set; }
	}
}

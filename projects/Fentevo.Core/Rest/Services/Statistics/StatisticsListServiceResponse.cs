/*
 * Defines three XML responses for statistics. Each constructor sets `Status` to 0 and `Message` to
 * "Success", so a handler only overwrites them when something fails. List properties stay null
 * until assigned, and XmlSerializer then leaves them out.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Statistics
{
	public class StatisticsListServiceResponse : ServiceResponseBase, IServiceResponse
	{
		#region Statuses

		/// <summary>
		/// The failure code for missing rights, stored in the inherited `Status`.
		/// </summary>
		public const int InsufficientRights = -1;

		public StatisticsListServiceResponse()
		{
			Status = 0;
			Message = "Success";
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each statistic is written as a repeated `item` element with no wrapper.
		/// </summary>
		[XmlElement("item")]
		public List<Statistic> Statistics { get; set; }

		[XmlElement("statcalcsettings")]
		public List<StatCalcSettings> StatCalcSettings { get; set; }

		#endregion
	}

	/// <summary>
	/// This type has no `XmlRoot`, so XmlSerializer uses the class name as the root element.
	/// </summary>
	public class GetStatisticsIconsResponse : ServiceResponseBase, IServiceResponse
	{
		public GetStatisticsIconsResponse()
		{
			Status = 0;
			Message = "Success";
		}

		[XmlElement("allstaticons")]
		public List<string> AllStatIcons { get; set; }
	}

	/// <summary>
	/// Only this type fixes its root element name.
	/// </summary>
	[XmlRoot("tastathourtypes_response")]
	public class StatHourCountTypesResponse : ServiceResponseBase, IServiceResponse
	{
		public StatHourCountTypesResponse()
		{
			Status = 0;
			Message = "Success";
		}

		[XmlElement("statcalctypes")]
		public List<StatHoursCountType> StatCalcTypes { get; set; }

		[XmlElement("statmaxtimetypes")]
		public List<StatPeriodMaxType> StatMaxTimeTypes { get; set; }

		[XmlElement("statmaxoverflowtypes")]
		public List<StatPeriodMaxOverflowType> StatMaxOverflowTypes { get; set; }

		/// <summary>
		/// `XmlElement` without a name makes the element name match the property name. Here that is
		/// PascalCase, unlike the lowercase names above.
		/// </summary>
		[XmlElement]
		public List<StatHoursType> StatHoursCounterTypes { get; set; }

		[XmlElement]
		public List<StatPeriodRoundType> StatRoundTypes { get; set; }
	}
}

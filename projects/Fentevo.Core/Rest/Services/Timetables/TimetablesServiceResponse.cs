/*
 * XML response for timetable and interval operations, returning an id and timetables as item
 * elements under a root named simply response. The constructor presets Status 0 and Message
 * "Success".
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Timetables
{
	[XmlRoot("response")]
	public class TimetablesServiceResponse : ServiceResponseBase
	{
		/// <summary>
		/// The codes run without gaps from -1 to -26. Some similar names carry different values,
		/// such as StatusTimetableNotFound at -3 and TimetableNotFound at -15, so compare Status
		/// with the exact constant the sender uses.
		/// </summary>
		public const int StatusCanNotEditSystemInterval = -1;
		public const int StatusIntervalNameIsRequired = -2;
		public const int StatusTimetableNotFound = -3;
		public const int StatusInvalidSession = -4;
		public const int StatusAmbivalentenTimetableName = -5;
		public const int StatusIntervalInMultipleTimetables = -6;
		public const int IntervalIsAlreadyInTimetable = -7;
		public const int IntervalStatisticIsRequired = -8;
		public const int IntervalNotFound = -9;
		public const int IntervalButtonIsRequired = -10;
		public const int TimetableUsedByGroup = -11;
		public const int TimetableUsedByGroupOrUser = -12;
		public const int TimetableUsedByAutoopen = -13;
		public const int TImetableUsedOnShift = -14;
		public const int TimetableNotFound = -15;
		public const int TimetableIntervalsNotHidden = -16;
		public const int IntervalUsedByTimetable = -17;
		public const int TimetableInvalidType = -18;
		public const int IntervalInvalidType = -19;
		public const int InsufficientRights = -20;
		public const int IntervalStartAtIsRequired = -21;
		public const int IntervalStopAtIsRequired = -22;
		public const int TimetableUsedByTimetable = -23;
		public const int TimetableUsedByInterval = -24;
		public const int IntervalConditionStatisticNotFound = -25;
		public const int IntervalStatisticsGroupNotFound = -26;

		public TimetablesServiceResponse()
		{
			base.Status = 0;
			base.Message = "Success";
		}

		/// <summary>
		/// A single id element is sent alongside the timetable list.
		/// </summary>
		[XmlElement("id")]
		public int Id { get; set; }
		[XmlElement("item")]
		public System.Collections.Generic.List<Timetable> Timetables { get; set; }
	}
}

/*
 * Returns timetable results as XML under the root response, with an id and a list of timetables
 * written as item elements. The constructor presets status 0 and a "Success" message, so a
 * response is treated as a success unless a caller replaces the status. It also defines negative
 * codes from -1 to -25 for the failure cases.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [XmlRoot("response")]
    public class TimetablesServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Every code has a distinct value. StatusTimetableNotFound (-3) and TimetableNotFound
        /// (-15) are similar names but different codes, so compare by value rather than by wording.
        /// </summary>
        public const Int32 StatusSuccess = 0;
        public const Int32 StatusCanNotEditSystemInterval = -1;
        public const Int32 StatusIntervalNameIsRequired = -2;
        public const Int32 StatusTimetableNotFound = -3;
        public const Int32 StatusInvalidSession = -4;
        public const Int32 StatusAmbivalentenTimetableName = -5;
        public const Int32 StatusIntervalInMultipleTimetables = -6;
        public const Int32 IntervalIsAlreadyInTimetable = -7;
        public const Int32 IntervalStatisticIsRequired = -8;
        public const Int32 IntervalNotFound = -9;
        public const Int32 IntervalButtonIsRequired = -10;
        public const Int32 TimetableUsedByGroup = -11;
        public const Int32 TimetableUsedByGroupOrUser = -12;
        public const Int32 TimetableUsedByAutoopen = -13;
        public const Int32 TImetableUsedOnShift = -14;
        public const Int32 TimetableNotFound = -15;
        public const Int32 TimetableIntervalsNotHidden = -16;
        public const Int32 IntervalUsedByTimetable = -17;
        public const Int32 TimetableInvalidType = -18;
        public const Int32 IntervalInvalidType = -19;
        public const Int32 InsufficientRights = -20;
        public const Int32 IntervalStartAtIsRequired = -21;
        public const Int32 IntervalStopAtIsRequired = -22;
        public const Int32 TimetableUsedByTimetable = -23;
        public const Int32 TimetableUsedByInterval = -24;
        public const Int32 IntervalConditionStatisticNotFound = -25;


        /// <summary>
        /// Timetables is not created here. It stays null, which writes no item elements, until a
        /// caller assigns a list.
        /// </summary>
        public TimetablesServiceResponse()
        {
            this.Status = StatusSuccess;
            this.Message = "Success";
        }

        [XmlElement("id")]
        public Int32 Id { get; set; }
        [XmlElement("item")]
        public List<Timetable> Timetables { get; set; }
    }
}

/*
 * Describes the XML reply of the time-attendance events editor, written by XmlSerializer. It holds
 * a user's attendance data and average work obligation, along with optional lists of events,
 * worktimes, notes, schedules, announcements, permits, corrections, recompute results and
 * commands. It also carries a numeric status drawn from a set of negative error codes. Both
 * constructors mark the reply as successful. Lists that a handler never sets stay null and are
 * left out of the XML.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.TA.DataTypes;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    [XmlRoot("ta_tauser_stats_response")]
    public class TAEventsEditorResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Zero is success and every error code below is negative; these numbers are sent as
        /// Status, so renumbering one changes what receivers see.
        /// </summary>
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        public const int StatusInvalidModuleLicense = -4;
        public const int UnknownUser = -2;
        public const int DeleteIntervals = -3;
        public const int IntervalNotFound = -4;
        public const int Unknownstatistic = -5;
        public const int WrongEntryDate = -6;
        public const int WrongExitDate = -6;
        public const int InvalidLicense = -7;
        public const int UserDoNotHaveRight = -8;
        public const int UserWithoutGroup = -9;
        public const int GroupWithoutAccess = -10;
        public const int AccessWithoutPlace = -11;
        public const int PlaceWithoutReader = -12;
        public const int ReaderWithoutTimeAttendance = -13;
        public const int UserWithoutTimetable = -14;
        public const int UnknownHardwareEvent = -15;
        public const int StatisticsModified = -16;
        public const int DateOutOfRange = -17;
        public const int MonthAlreadyLocked = -18;
        public const int ExitBeforeEntry = -19;
        public const int UnknownEntryPassage = -20;
        public const int UnknownExitPassage = -21;
        public const int UnknownPlace = -22;
        public const int UnknownButton = -23;
        public const int UnknownEventType = -24;
        public const int UnknownLocationTag = -25;
        public const int TimetableNotFound = -26;
        public const int DuplicatedEvent = -27;
        public const int NotTimeAttendanceEvent = -28;
        public const int WrongEventSource = -29;
        public const int DateForStatisticOutOfRange = -30;
        public const int CannotRegisterWithoutMandatoryLocation = -31;
        public const int NoWorktimeUserNoteData = -32;
        public const int WrongWorktimeUserNoteType = -33;
        public const int UnknownAutomaticStatistic = -34;
        public const int UnknownLeaveAnnounce = -35;
        public const int UnknownPermit = -36;
        public const int PeriodAlreadyLocked = -37;
        public const int WorktimeNotFound = -38;
        public const int UserWithoutMainCard = -39;
        public const int CardNotTAOrDoesntBelongToUser = -40;
        public const int UnknownCommand = -41;
        public const int UserWithoutShift = -42;
        public const int UnknownPresenceAnnounce = -43;
        public const int StatisticNotForUserDocument = -44;
        public const int UnknownUserDocument = -45;
        public const int DateForUserDocumentOutOfRange = -46;
        public const int UserWithoutTimeAttendance = -47;
        public const int PlaceWithoutTimeAttendance = -48;
        public const int TimetableWithoutTimeAttendance = -49;
        public const int EventTypeOutOfRange = -50;
        public const int TablesNotSent = -51;
        public const int MissingMandatoryChangeReason = -52;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to read the type. It supplies an
        /// empty attendance object and 480 as the average work obligation.
        /// </summary>
        public TAEventsEditorResponse()
        {
            Status = StatusSuccess;
            Message = "Success";

            // An empty object rather than null lets code set members on UserAttendanceData
            // straight away without a null check.
            UserAttendanceData = new UserAttendanceData();

            AverageWorkObligation = 480;
        }

        /// <summary>
        /// Stores the given attendance data as passed, so a null argument leaves the reply without
        /// a userattendancedata element.
        /// </summary>
        public TAEventsEditorResponse(UserAttendanceData userAttendanceData, int averageWorkObligation)
        {
            Status = StatusSuccess;
            Message = "Success";

            UserAttendanceData = userAttendanceData;

            AverageWorkObligation = averageWorkObligation;
        }

        /// <summary>
        /// Where XmlElement gives a name, that name becomes the tag; a bare XmlElement or XmlArray
        /// uses the property name instead.
        /// </summary>
        [XmlElement("userattendancedata")]
        public UserAttendanceData UserAttendanceData { get; set; }

        [XmlElement("averageworkobligation")]
        public int AverageWorkObligation { get; set; }
        [XmlElement]
        public bool IsComparativeSummary { get; set; }
        /// <summary>
        /// XmlElement on a list writes each item as a repeated sibling event element with no
        /// wrapper, unlike the XmlArray lists below.
        /// </summary>
        [XmlElement("event")]
        public List<HardwareEvent> Events { get; set; }
        [XmlElement]
        public List<int> WorktimeId { get; set; }
        [XmlElement]
        public StatisticConfirmationData ConfirmationData { get; set; }
        [XmlElement]
        public List<Worktime> Worktimes { get; set; }
        [XmlElement]
        public List<WorktimeUserNote> WorktimeUserNotes { get; set; }
        /// <summary>
        /// XmlArray writes one wrapper element named after the property, and each item inside it is
        /// tagged with its type name.
        /// </summary>
        [XmlArray]
        public List<AutomaticStatistic> AutomaticStatistics { get; set; }
        [XmlArray]
        public List<ShiftSchedule> ShiftSchedules { get; set; }
        [XmlArray]
        public List<LeaveAnnounceInfo> LeaveAnnounceInfos { get; set; }
        [XmlArray]
        public List<PresenceAnnounceInfo> PresenceAnnounceInfos { get; set; }
        [XmlArray]
        public List<PermitInfo> PermitInfos { get; set; }
        [XmlArray]
        public List<TaCorrectionInfo> TaCorrectionInfos { get; set; }
        [XmlArray]
        public List<EBolInfo> EBolInfos { get; set; }
        [XmlArray]
        public List<RecomputeInputInfo> RecomputeResults { get; set; }
        [XmlArray]
        public List<Command> Commands { get; set; }
    }
}

/*
 * Shapes the editor's reply: a Status and Message from ServiceResponseBase, a UserAttendanceData
 * and AverageWorkObligation pair, and many optional lists of events, worktimes, notes,
 * announcements, commands and recompute results. Both constructors start at Status 0 with Message
 * "Success". Neither constructor creates the lists, so they stay null until assigned.
 * XmlSerializer leaves null members out, so a reply carries only the collections that were set.
 */
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Services.TA;
using Fentevo.Models;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

[XmlRoot("ta_tauser_stats_response")]
public class TAEventsEditorResponse : ServiceResponseBase, IServiceResponse
{
  /// <summary>
  /// Failure codes are negative; both constructors set Status 0 alongside "Success".
  /// </summary>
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
  public const int UnknownOvertimeAnnounce = -53;
  public const int SettingTurnedOff = -54;

  /// <summary>
  /// XmlSerializer also runs this constructor when reading. It pre-creates an empty
  /// UserAttendanceData, so that member is non-null even if the XML lacks it. It sets
  /// AverageWorkObligation to 480 (8 * 60) unless the XML supplies another value.
  /// </summary>
  public TAEventsEditorResponse()
  {
    this.Status = 0;
    this.Message = "Success";
    this.UserAttendanceData = new Fentevo.Application.TA.DataTypes.UserAttendanceData();
    this.AverageWorkObligation = 8 * 60;
  }

  /// <summary>
  /// Takes the caller's attendance data as given, null included, and the caller's obligation value
  /// in place of the 480 default.
  /// </summary>
  public TAEventsEditorResponse(UserAttendanceData userAttendanceData, int averageWorkObligation)
  {
    this.Status = 0;
    this.Message = "Success";
    this.UserAttendanceData = userAttendanceData;
    this.AverageWorkObligation = averageWorkObligation;
  }

  [XmlElement("userattendancedata")]
  public UserAttendanceData UserAttendanceData { get; set; }

  [XmlElement("averageworkobligation")]
  public int AverageWorkObligation { get; set; }

  [XmlElement]
  public bool IsComparativeSummary { get; set; }

  /// <summary>
  /// Each HardwareEvent is its own repeated event element directly under the root, with no wrapping
  /// list element. WorktimeId, Worktimes and WorktimeUserNotes below repeat the same way, under
  /// their property names.
  /// </summary>
  [XmlElement("event")]
  public List<HardwareEvent> Events { get; set; }

  [XmlElement]
  public List<int> WorktimeId { get; set; }

  [XmlElement]
  public StatisticConfirmationData ConfirmationData { get; set; }

  [XmlElement]
  public List<Domain.TA.Worktime> Worktimes { get; set; }

  [XmlElement]
  public List<WorktimeUserNote> WorktimeUserNotes { get; set; }

  /// <summary>
  /// Unlike the XmlElement lists above, each XmlArray list gets a wrapper element named after the
  /// property. Inside it, each item is a child element named after its type by default, e.g.
  /// AutomaticStatistics holding AutomaticStatistic children.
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
  public List<OvertimeAnnounceInfo> OvertimeAnnounceInfos { get; set; }
  [XmlArray]
  public List<TaCorrectionInfo> TaCorrectionInfos { get; set; }
  [XmlArray]
  public List<EBolInfo> EBolInfos { get; set; }

  [XmlArray]
  public List<RecomputeResult> RecomputeResults { get; set; }

  [XmlArray]
  public List<Command> Commands { get; set; }
}

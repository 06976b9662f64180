/*
 * XML reply for a user's time-attendance statistics under root jam_tauser_stats_response. It
 * carries attendance data, work obligation, notes, schedules, announce and correction infos,
 * commands, users, work intervals, holidays, statistics and buttons. Apart from
 * UserAttendanceData, every reference property stays null until a handler fills it, and
 * XmlSerializer writes nothing for a null one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats;

[XmlRoot("jam_tauser_stats_response")]
public class AddonTAUserStatsResponse : ServiceResponseBase, IServiceResponse
{
    public const int StatusInvalidModuleLicense = -4;

    public AddonTAUserStatsResponse()
    {
        Status = 0;
        Message = "Success";
        UserAttendanceData = new UserAttendanceData();
        // 480 is the default until a handler sets another value. UserAttendanceData is created
        // here, so it is never null on a fresh response.
        AverageWorkObligation = 480;
    }

    [XmlElement("userattendancedata")]
    public UserAttendanceData UserAttendanceData { get; set; }

    [XmlElement("averageworkobligation")]
    public int AverageWorkObligation { get; set; }

    [XmlElement]
    public bool IsComparativeSummary { get; set; }

    [XmlElement]
    public List<WorktimeUserNote> WorktimeUserNotes { get; set; }

    /// <summary>
    /// Each XmlArray member gets one wrapper element named after the property, whereas each
    /// XmlElement list repeats its items directly under the root.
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
    public List<Command> Commands { get; set; }

    [XmlArray]
    public List<LeaveUser> LeaveUsers { get; set; }

    [XmlArray]
    public List<MinimalUser> MinimalUsers { get; set; }

    [XmlElement("worktimes")]
    public List<Worktime> WorkIntervals { get; set; }

    /// <summary>
    /// Permits, OvertimeAnnounces, LeaveAnnounces and PresenceAnnounces hold the same item types as
    /// the matching ...Infos lists but are separate properties in repeated-element form. Filling
    /// one does not fill the other.
    /// </summary>
    [XmlElement("permits")]
    public List<PermitInfo> Permits { get; set; }

    [XmlElement("overtimeannounces")]
    public List<OvertimeAnnounceInfo> OvertimeAnnounces { get; set; }

    [XmlElement("leaveannounces")]
    public List<LeaveAnnounceInfo> LeaveAnnounces { get; set; }

    [XmlElement]
    public List<PresenceAnnounceInfo> PresenceAnnounces { get; set; }

    [XmlArray]
    public List<Holiday> Holidays { get; set; }

    [XmlElement("statistics")]
    public List<Statistic> Statistics { get; set; }

    [XmlElement("buttons")]
    public List<KeypadButton> Buttons { get; set; }
}

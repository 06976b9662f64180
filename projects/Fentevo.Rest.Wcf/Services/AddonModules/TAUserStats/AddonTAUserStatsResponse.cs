/*
 * An XML response for the addon's time-and-attendance user statistics. It starts as successful
 * with an empty UserAttendanceData and AverageWorkObligation set to 480, and every list stays null
 * until a caller fills it. Lists marked XmlArray are written inside one wrapper element per list.
 * Lists marked XmlElement are written as repeated sibling elements with no wrapper, so clients
 * read the two shapes differently. The StatusInvalidSession and StatusInvalidModuleLicense
 * constants give the failure codes a caller can set in Status.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Models;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{
    [XmlRoot("jam_tauser_stats_response")]
    /// <summary>
    /// Response for routine TAUserStatsServiceFormatted
    /// </summary>
    public class AddonTAUserStatsResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Success
        /// </summary>
        public const int StatusSuccess = CommonResponseStatusCodes.OperationSuccessful;

        /// <summary>
        /// Session not valid or not in an acceptable user session
        /// </summary>
        public const int StatusInvalidSession = -1;
        /// <summary>
        /// License state is not ok, either license is not found, womer is not patched or womer can't decrypt license
        /// </summary>
        public const int StatusInvalidModuleLicense = -4;

        public AddonTAUserStatsResponse()
        {
            Status = CommonResponseStatusCodes.OperationSuccessful;
            Message = "Success";

            UserAttendanceData = new UserAttendanceData();
            // 480 is only the starting value and stays unless a caller overwrites it.
            AverageWorkObligation = 480;
        }

        [XmlElement("userattendancedata")]
        public UserAttendanceData UserAttendanceData { get; set; }

        [XmlElement("averageworkobligation")]
        public int AverageWorkObligation { get; set; }

        [XmlElement]
        public bool IsComparativeSummary { get; set; }

        /// <summary>
        /// With no element name given, each note is written as its own WorktimeUserNotes element,
        /// named after the property.
        /// </summary>
        [XmlElement]
        public List<WorktimeUserNote> WorktimeUserNotes { get; set; }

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
        public List<Command> Commands { get; set; }

        [XmlArray]
        public List<LeaveUser> LeaveUsers { get; set; }

        [XmlArray]
        public List<MinimalUser> MinimalUsers { get; set; }
        /// <summary>
        /// Each Worktime is written as its own worktimes element; the property name WorkIntervals
        /// never appears in the XML.
        /// </summary>
        [XmlElement("worktimes")]
        public List<Worktime> WorkIntervals { get; set; }

        /// <summary>
        /// PermitInfo items also appear in PermitInfos, which is wrapped; here they are unwrapped
        /// permits elements, so the two lists serialize in different shapes.
        /// </summary>
        [XmlElement("permits")]
        public List<PermitInfo> Permits { get; set; }
        [XmlElement("leaveannounces")]
        public List<LeaveAnnounceInfo> LeaveAnnounces { get; set; }
        [XmlElement]
        public List<PresenceAnnounceInfo> PresenceAnnounces { get; set; }
        [XmlArray]
        public List<Holiday> Holidays { get; set; }

        [XmlElement("statistics")]
        public List<Domain.Statistic> Statistics { get; set; }

        [XmlElement("buttons")]
        public List<KeypadButton> Buttons { get; set; }
    }
}

/*
 * Data-contract response that lists daily-sum settings and their timetable assignments, with one
 * negative status code per failure case.
 */
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [DataContract]
    public class TADailySumSettingsResponse : ServiceResponseBase
    {
        [DataMember]
        public List<TADailySumSetting> TADailySumSettings { get; set; }
        [DataMember]
        public List<TimetableTADailySumSetting> TimetableTADailySumSettings { get; set; }

        /// <summary>
        /// The codes run from -1 to -10 without gaps, so the next new code would be -11. They do
        /// not line up with the numbering on the other responses, which reuse -1 for other
        /// meanings.
        /// </summary>
        public const int StatusNoLicense = -1;
        public const int StatusInvalidSession = -2;
        public const int StatusInsufficientRights = -3;
        public const int StatusTADailySumSettingInUse = -4;
        public const int StatusUndefinedSumType = -5;
        public const int StatusMissingTimetable = -6;
        public const int StatusMissingTADailySumSetting = -7;
        public const int StatusMissingTimetableTADailySumSetting = -8;
        public const int StatusInvalidTimetableType = -9;
        public const int StatusMissingStatistic = -10;
    }
}

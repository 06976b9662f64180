/*
 * Data-contract request that carries a daily-sum setting and its timetable link; a member missing
 * from the payload deserializes as null.
 */
using Fentevo.Domain;
using Fentevo.Domain.TA;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [DataContract]
    public class TADailySumSettingsRequest
    {
        [DataMember]
        public TADailySumSetting TADailySumSetting { get; set; }
        [DataMember]
        public TimetableTADailySumSetting TimetableTADailySumSetting { get; set; }
    }
}

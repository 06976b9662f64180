/*
 * Assigns a TADailySumSetting to a Timetable at a Position. Both keys are indexed foreign keys
 * into their tables.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.TA;

namespace Fentevo.Domain
{
    [XmlRoot()]
    [DBTable()]
    public class TimetableTADailySumSetting : FentevoObject
    {

        [XmlAttribute, Property(ForeignKey = typeof(Timetable), Index = "IX_TimetableTADSS_TimetableId")]
        public int TimetableId { get; set; }

        [XmlAttribute, Property(ForeignKey = typeof(TADailySumSetting), Index = "IX_TimetableTADSS_SettingId")]
        public int TADailySumSettingId { get; set; }

        [XmlAttribute, Property]
        public int Position { get; set; }

        /// <summary>
        /// Shallow copy with Id reset to 0, so the copy keeps the same timetable, setting and
        /// position but has no identity of its own. Changing TimetableId on the copy attaches it to
        /// another timetable.
        /// </summary>
        public TimetableTADailySumSetting Clone()
        {
            TimetableTADailySumSetting clonedTimetableTADailySumSetting = (TimetableTADailySumSetting)this.MemberwiseClone();
            clonedTimetableTADailySumSetting.Id = 0;
            return clonedTimetableTADailySumSetting;
        }
    }
}

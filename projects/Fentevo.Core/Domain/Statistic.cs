/*
 * Statistic is a stored, XML-serializable record of one kind of counted time and its settings.
 * Every public property carries XmlAttribute, so XmlSerializer writes it as an attribute named
 * exactly like the property. Every property also carries Property, which the DomainMapper layer
 * reads as a column; two of them, StatCalcMode and InterruptWorkdayStreak, give their column name
 * explicitly. Clone returns a MemberwiseClone, a shallow copy. Every property declared here is a
 * string, enum, number, bool or DateTime, so these properties can be changed on the copy without
 * touching the original.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// A time-and-attendance statistic (a kind of counted time, such as work, leave or sickness); the columns are the ones StatisticMap reads and writes.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class Statistic : FentevoObject
    {
        /// <summary>
        /// A null Name is left out of the XML, because XmlSerializer writes no attribute for a null
        /// string. The same holds for Description, IconName, Color and InfoType.
        /// </summary>
        [XmlAttribute]
        [Property]
        public string Name { get; set; }

        [XmlAttribute]
        [Property]
        public string Description { get; set; }

        /// <summary>
        /// The Column argument fixes the column name at StatCalcModeId. Renaming this property
        /// changes the XML attribute name but not the column name given here.
        /// </summary>
        [XmlAttribute]
        [Property(Column = "StatCalcModeId")]
        public StatCalcType StatCalcMode { get; set; }

        /// <summary>
        /// HourCountMode and SaldoMode share the StatHoursCountType enum, so any value valid for
        /// one is valid for the other.
        /// </summary>
        [XmlAttribute]
        [Property]
        public StatHoursCountType HourCountMode { get; set; }

        [XmlAttribute]
        [Property]
        public int FixedHours { get; set; }

        [XmlAttribute]
        [Property]
        public int Print { get; set; }

        [XmlAttribute]
        [Property]
        public int PrintPosition { get; set; }

        [XmlAttribute]
        [Property]
        public bool AddToStat { get; set; }

        /// <summary>
        /// An unset int such as AddToStatId holds 0, which cannot be told apart from a stored 0;
        /// AddToStat is a separate bool and is not derived from this value.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int AddToStatId { get; set; }

        [XmlAttribute]
        [Property]
        public string IconName { get; set; }

        [XmlAttribute]
        [Property]
        public bool Export { get; set; }

        [XmlAttribute]
        [Property]
        public bool Overwrite { get; set; }

        [XmlAttribute]
        [Property]
        public int CountWorkHours { get; set; }

        [XmlAttribute]
        [Property]
        public bool NotCountInWorkObligation { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountLunch { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountDrive { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountLeave { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountOldLeave { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountStatistic { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsSumMinus { get; set; }

        [XmlAttribute]
        [Property]
        public StatHoursCountType SaldoMode { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsSaldoMinus { get; set; }

        [XmlAttribute]
        [Property]
        public string Color { get; set; }

        [XmlAttribute]
        [Property]
        public StatAliasType Alias { get; set; }

        [XmlAttribute]
        [Property]
        public bool ShowInOverview { get; set; }

        /// <summary>
        /// The lower-case first letter of isSystem, isAbsent and the other names starting with "is"
        /// becomes the XML attribute name unchanged. Changing the case of a property therefore
        /// changes the XML that is written and expected on reading.
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool isSystem { get; set; }

        [XmlAttribute]
        [Property]
        public bool isAbsent { get; set; }

        /// <summary>
        /// The period, day, week and year limits each use the same five field shapes: a
        /// StatPeriodMaxType mode, an int time, a StatPeriodMaxOverflowType overflow mode, an int
        /// OverflowStatId and a bool Notify flag.
        /// </summary>
        [XmlAttribute]
        [Property]
        public StatPeriodMaxType PeriodMaxTimeMode { get; set; }

        [XmlAttribute]
        [Property]
        public int PeriodMaxTime { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxOverflowType PeriodMaxOverflowMode { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountOnlyOnce { get; set; }

        [XmlAttribute]
        [Property]
        public bool isZENDENIAAbsent { get; set; }

        [XmlAttribute]
        [Property]
        public bool decreasePresenceBonus { get; set; }

        /// <summary>
        /// PeriodMaxOverflowStatId and PeriodMaxNotify complete the period limit group, even though
        /// three other fields sit between them and PeriodMaxOverflowMode.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int PeriodMaxOverflowStatId { get; set; }

        [XmlAttribute]
        [Property]
        public bool PeriodMaxNotify { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxType DayMaxTimeMode { get; set; }

        [XmlAttribute]
        [Property]
        public int DayMaxTime { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxOverflowType DayMaxOverflowMode { get; set; }

        [XmlAttribute]
        [Property]
        public int DayMaxOverflowStatId { get; set; }

        [XmlAttribute]
        [Property]
        public bool DayMaxNotify { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxType WeekMaxTimeMode { get; set; }

        [XmlAttribute]
        [Property]
        public int WeekMaxTime { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxOverflowType WeekMaxOverflowMode { get; set; }

        [XmlAttribute]
        [Property]
        public int WeekMaxOverflowStatId { get; set; }

        [XmlAttribute]
        [Property]
        public bool WeekMaxNotify { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxType YearMaxTimeMode { get; set; }

        [XmlAttribute]
        [Property]
        public int YearMaxTime { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodMaxOverflowType YearMaxOverflowMode { get; set; }

        [XmlAttribute]
        [Property]
        public int YearMaxOverflowStatId { get; set; }

        [XmlAttribute]
        [Property]
        public bool YearMaxNotify { get; set; }

        [XmlAttribute]
        [Property]
        public string InfoType { get; set; }

        [XmlAttribute]
        [Property]
        public bool isZENDENIAContinue { get; set; }

        [XmlAttribute]
        [Property]
        public bool ShowInMenus { get; set; }

        /// <summary>
        /// StatisticStartDate and StatisticEndDate are non-nullable, so an unset value is
        /// DateTime.MinValue, and XmlSerializer still writes it as an attribute.
        /// </summary>
        [XmlAttribute]
        [Property]
        public DateTime StatisticStartDate { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime StatisticEndDate { get; set; }

        [XmlAttribute]
        [Property]
        public bool isZENDENIAOvertime { get; set; }

        [XmlAttribute]
        [Property]
        public bool isZENDENIAMinutes { get; set; }

        [XmlAttribute]
        [Property]
        public bool isSickness { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountInTimeCut { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountInStandby { get; set; }

        /// <summary>
        /// StatHoursCounter uses StatHoursType, a different enum from the StatHoursCountType of
        /// HourCountMode and SaldoMode, so values of the two cannot be assigned to each other
        /// without a cast.
        /// </summary>
        [XmlAttribute]
        [Property]
        public StatHoursType StatHoursCounter { get; set; }

        [XmlAttribute]
        [Property]
        public bool isConfirmable { get; set; }

        [XmlAttribute]
        [Property]
        public bool isFundExpirable { get; set; }

        [XmlAttribute]
        [Property]
        public int MonthsUntilExpiration { get; set; }

        [XmlAttribute]
        [Property]
        public int UseHoursFundId { get; set; }

        [XmlAttribute]
        [Property]
        public bool UserEditableInWeeklyView { get; set; }

        [XmlAttribute]
        [Property]
        public int StatGroupId { get; set; }

        [XmlAttribute]
        [Property]
        public bool NotCountStatGroupSum { get; set; }

        [XmlAttribute]
        [Property]
        public bool isWorkPlanStat { get; set; }

        [XmlAttribute]
        [Property]
        public bool isAskHoursDefaultWO { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountInDayStatistic { get; set; }

        /// <summary>
        /// The column is InterrupWorkdayStreak, spelled differently from the property. SQL written
        /// against the table must use that column name, while code and XML use
        /// InterruptWorkdayStreak.
        /// </summary>
        [XmlAttribute]
        [Property(Column = "InterrupWorkdayStreak")]
        public bool InterruptWorkdayStreak { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsNonDefaultLocation { get; set; }

        [XmlAttribute]
        [Property]
        public StatPeriodRoundType PeriodRoundType { get; set; }

        [XmlAttribute]
        [Property]
        public int PeriodRoundTime { get; set; }

        [XmlAttribute]
        [Property]
        public bool IsPresenceAnnounce { get; set; }

        [XmlAttribute]
        [Property]
        public bool CountPreviousLeave { get; set; }

        [XmlAttribute]
        [Property]
        public bool ShowInWorkSchedules { get; set; }

        [XmlAttribute]
        [Property]
        public bool ShowWorkScheduleStat { get; set; }

        /// <summary>
        /// ShowWorkScheduleTime is the last mapped property. A property added after it is written
        /// as an XML attribute and treated as a column only if it carries both XmlAttribute and
        /// Property, like the others.
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool ShowWorkScheduleTime { get; set; }

        /// <summary>A copy of the statistic (the service manager's statistic type change inserts it as a new one).</summary>
        public Statistic Clone() => (Statistic)MemberwiseClone();
    }
}

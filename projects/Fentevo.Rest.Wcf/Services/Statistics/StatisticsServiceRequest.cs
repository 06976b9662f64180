/*
 * Maps an XML statistics_request onto the settings of one statistic. Every value arrives as an
 * attribute of the root element, so the request has no child elements. Enums are matched by their
 * member names. Attributes left out keep the type defaults: zero, false, null or
 * DateTime.MinValue. The settings fall into groups that are read together, such as how hours are
 * counted and the day, week, period and year limits.
 */
using System;
using System.Xml.Serialization;

using Fentevo.Domain;

namespace Fentevo.Rest.Services.Statistics {
    [XmlRoot("statistics_request")]
  public class StatisticsServiceRequest {
    /// <summary>
    /// Id is a public field, not a property, but XmlSerializer still binds it to the id attribute.
    /// </summary>
    [XmlAttribute("id")] public int Id;
    [XmlAttribute("name")] public string Name { get; set; }
    [XmlAttribute("description")] public string Description { get; set; }
    [XmlAttribute("export")] public bool Export { get; set; }
    [XmlAttribute("overwrite")] public bool Overwrite { get; set; }

    /// <summary>
    /// AddToStatId names a target statistic and AddToStat is a separate flag beside it; the id
    /// reads as zero when its attribute is absent.
    /// </summary>
    [XmlAttribute("addtostatid")] public int AddToStatId { get; set; }
    [XmlAttribute("addtostat")] public bool AddToStat { get; set; }

    [XmlAttribute("hourcountmode")] public StatHoursCountType HourCountMode { get; set; }
    [XmlAttribute("fixedhours")] public int FixedHours { get; set; }
    [XmlAttribute("printposition")] public int PrintPosition { get; set; }

    [XmlAttribute("statcalctype")] public string StatCalcType { get; set; }
    [XmlAttribute("iconname")] public string IconName { get; set; }
    [XmlAttribute("countworkhours")] public int CountWorkHours { get; set; }
    [XmlAttribute("notcountinworkobligation")] public bool NotCountInWorkObligation { get; set; }
    [XmlAttribute("countlunch")] public bool CountLunch { get; set; }
    [XmlAttribute("countdrive")] public bool CountDrive { get; set; }
    [XmlAttribute("countleave")] public bool CountLeave { get; set; }
    [XmlAttribute("countoldleave")] public bool CountOldLeave { get; set; }
    [XmlAttribute("countstatistic")] public bool CountStatistic { get; set; }
    [XmlAttribute("issumminus")] public bool IsSumMinus { get; set; }
    [XmlAttribute("saldomode")] public StatHoursCountType SaldoMode { get; set; }
    [XmlAttribute("issaldominus")] public bool IsSaldoMinus { get; set; }
    [XmlAttribute("print")] public int Print { get; set; }
    [XmlAttribute("showinoverview")] public bool ShowInOverview { get; set; }
    [XmlAttribute("showinmenus")] public bool ShowInMenus { get; set; }
    [XmlAttribute("color")] public string Color { get; set; }
    /// <summary>
    /// In this group the XML attribute names differ in spelling from the property names, so clients
    /// must send the attribute name, not the property name.
    /// </summary>
    [XmlAttribute("isabsent")] public bool isAbsent { get; set; }
    [XmlAttribute("ismferacabsent")] public bool isZENDENIAAbsent { get; set; }
    [XmlAttribute("ismferacovertime")] public bool isZENDENIAOvertime { get; set; }
    [XmlAttribute("ismferaccontinue")] public bool isZENDENIAContinue { get; set; }
    [XmlAttribute("ismferacminutes")] public bool isZENDENIAMinutes { get; set; }
    [XmlAttribute("countonlyonce")] public bool CountOnlyOnce { get; set; }
    /// <summary>
    /// The attribute name keeps its camel case, decreasePresenceBonus, and XML attribute names are
    /// case-sensitive.
    /// </summary>
    [XmlAttribute("decreasePresenceBonus")] public bool decreasePresenceBonus { get; set; }
    /// <summary>
    /// The day, week, period and year groups each have the same five members: a StatPeriodMaxType
    /// mode, a time value, a StatPeriodMaxOverflowType mode, an overflow statistic id and a notify
    /// flag.
    /// </summary>
    [XmlAttribute("daymaxtimemode")] public StatPeriodMaxType DayMaxTimeMode { get; set; }
    [XmlAttribute("daymaxtime")] public int DayMaxTime { get; set; }
    [XmlAttribute("daymaxoverflowmode")] public StatPeriodMaxOverflowType DayMaxOverflowMode { get; set; }
    [XmlAttribute("daymaxoverflowstatid")] public int DayMaxOverflowStatId { get; set; }
    [XmlAttribute("daymaxnotify")] public bool DayMaxNotify { get; set; }
    [XmlAttribute("weekmaxtimemode")] public StatPeriodMaxType WeekMaxTimeMode { get; set; }
    [XmlAttribute("weekmaxtime")] public int WeekMaxTime { get; set; }
    [XmlAttribute("weekmaxoverflowmode")] public StatPeriodMaxOverflowType WeekMaxOverflowMode { get; set; }
    [XmlAttribute("weekmaxoverflowstatid")] public int WeekMaxOverflowStatId { get; set; }
    [XmlAttribute("weekmaxnotify")] public bool WeekMaxNotify { get; set; }
    [XmlAttribute("periodmaxtimemode")] public StatPeriodMaxType PeriodMaxTimeMode { get; set; }
    [XmlAttribute("periodmaxtime")] public int PeriodMaxTime { get; set; }
    [XmlAttribute("periodmaxoverflowmode")] public StatPeriodMaxOverflowType PeriodMaxOverflowMode { get; set; }
    [XmlAttribute("periodmaxoverflowstatid")] public int PeriodMaxOverflowStatId { get; set; }
    [XmlAttribute("periodmaxnotify")] public bool PeriodMaxNotify { get; set; }
    [XmlAttribute("yearmaxtimemode")] public StatPeriodMaxType YearMaxTimeMode { get; set; }
    [XmlAttribute("yearmaxtime")] public int YearMaxTime { get; set; }
    [XmlAttribute("yearmaxoverflowmode")] public StatPeriodMaxOverflowType YearMaxOverflowMode { get; set; }
    [XmlAttribute("yearmaxoverflowstatid")] public int YearMaxOverflowStatId { get; set; }
    [XmlAttribute("yearmaxnotify")] public bool YearMaxNotify { get; set; }
    [XmlAttribute("infotype")] public string InfoType { get; set; }
    /// <summary>
    /// These are not nullable, so a request without these attributes yields DateTime.MinValue
    /// rather than null. Values must use the XML date-time format that XmlSerializer expects.
    /// </summary>
    [XmlAttribute("statisticstartdate")] public DateTime StatisticStartDate { get; set; }
    [XmlAttribute("statisticenddate")] public DateTime StatisticEndDate { get; set; }
    [XmlAttribute("issickness")] public bool isSickness { get; set; }
    [XmlAttribute("countintimecut")] public bool CountInTimeCut { get; set; }
        [XmlAttribute("countinstandby")] public bool CountInStandby { get; set; }
        /// <summary>
        /// From here on the attributes carry no explicit name, so each is read from an attribute
        /// spelled exactly like its property, including the leading lower case of the isX members.
        /// </summary>
        [XmlAttribute] public bool isAskHoursDefaultWO { get; set; }
        [XmlAttribute] public StatHoursType StatHoursCounter { get; set; }
        [XmlAttribute] public bool isConfirmable { get; set; }
        [XmlAttribute] public bool isFundExpirable { get; set; }
        /// <summary>
        /// These are plain ints, so a missing MonthsUntilExpiration or UseHoursFundId attribute
        /// reads as zero.
        /// </summary>
        [XmlAttribute] public int MonthsUntilExpiration { get; set; }
        [XmlAttribute] public int UseHoursFundId { get; set; }
        [XmlAttribute] public bool UserEditableInWeeklyView { get; set; }
        [XmlAttribute] public int StatGroupId { get; set; }
        [XmlAttribute] public bool NotCountStatGroupSum { get; set; }
        [XmlAttribute] public bool isWorkPlanStat { get; set; }
        [XmlAttribute] public bool CountInDayStatistic { get; set; }
        [XmlAttribute] public bool InterruptWorkdayStreak { get; set; }
        [XmlAttribute] public bool IsNonDefaultLocation { get; set; }
        /// <summary>
        /// PeriodRoundType and PeriodRoundTime form a pair: a StatPeriodRoundType mode and an int
        /// value.
        /// </summary>
        [XmlAttribute] public StatPeriodRoundType PeriodRoundType { get; set; }
        [XmlAttribute] public int PeriodRoundTime { get; set; }
        [XmlAttribute] public bool IsPresenceAnnounce { get; set; }
    }
}

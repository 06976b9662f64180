/*
 * Defines the XML body of a statistics request: one root element "statistics_request" whose
 * settings all travel as attributes, mapped by XmlSerializer onto the members below. An attribute
 * left out of the incoming XML leaves its member at the C# default, so false, 0, null,
 * DateTime.MinValue or the enum's zero value. Attribute names are matched case-sensitively, and a
 * bool attribute must read "true", "false", "1" or "0", or deserialization fails.
 */
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Statistics
{
    [XmlRootAttribute(ElementName = "statistics_request")]
    public class StatisticsServiceRequest
    {
        [XmlAttributeAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// A public field rather than a property; XmlSerializer maps public fields too, so it still
        /// reads and writes the "id" attribute. The initializer equals the int default, so a
        /// missing attribute also yields 0.
        /// </summary>
        [XmlAttributeAttribute("id")]
        public int Id = 0;

        [XmlAttributeAttribute("description")]
        public string Description { get; set; }

        [XmlAttributeAttribute("export")]
        public bool Export { get; set; }

        [XmlAttributeAttribute("overwrite")]
        public bool Overwrite { get; set; }

        /// <summary>
        /// AddToStatId and AddToStat are two separate attributes, and nothing here ties the id to
        /// the flag, so a request can carry one without the other.
        /// </summary>
        [XmlAttributeAttribute("addtostatid")]
        public int AddToStatId { get; set; }

        [XmlAttributeAttribute("addtostat")]
        public bool AddToStat { get; set; }

        /// <summary>
        /// Enum attributes are written and read by member name, not by number; a name the enum does
        /// not define makes deserialization fail.
        /// </summary>
        [XmlAttributeAttribute("hourcountmode")]
        public StatHoursCountType HourCountMode { get; set; }

        [XmlAttributeAttribute("fixedhours")]
        public int FixedHours { get; set; }

        [XmlAttributeAttribute("printposition")]
        public int PrintPosition { get; set; }

        /// <summary>
        /// Plain strings get no checking from the serializer, so any text passes through unchanged.
        /// </summary>
        [XmlAttributeAttribute("statcalctype")]
        public string StatCalcType { get; set; }

        [XmlAttributeAttribute("iconname")]
        public string IconName { get; set; }

        [XmlAttributeAttribute("countworkhours")]
        public int CountWorkHours { get; set; }

        [XmlAttributeAttribute("notcountinworkobligation")]
        public bool NotCountInWorkObligation { get; set; }

        [XmlAttributeAttribute("countlunch")]
        public bool CountLunch { get; set; }

        [XmlAttributeAttribute("countdrive")]
        public bool CountDrive { get; set; }

        [XmlAttributeAttribute("countleave")]
        public bool CountLeave { get; set; }

        [XmlAttributeAttribute("countoldleave")]
        public bool CountOldLeave { get; set; }

        /// <summary>
        /// With no name given, the attribute is named after the property, "CountPreviousLeave", in
        /// mixed case unlike the lower-case names around it; incoming XML must use that exact
        /// spelling.
        /// </summary>
        [XmlAttributeAttribute()]
        public bool CountPreviousLeave { get; set; }

        [XmlAttributeAttribute("countstatistic")]
        public bool CountStatistic { get; set; }

        [XmlAttributeAttribute("issumminus")]
        public bool IsSumMinus { get; set; }

        [XmlAttributeAttribute("saldomode")]
        public StatHoursCountType SaldoMode { get; set; }

        [XmlAttributeAttribute("issaldominus")]
        public bool IsSaldoMinus { get; set; }

        /// <summary>
        /// Print and PrintPosition are separate int attributes; both must hold whole numbers, or
        /// deserialization fails.
        /// </summary>
        [XmlAttributeAttribute("print")]
        public int Print { get; set; }

        [XmlAttributeAttribute("showinoverview")]
        public bool ShowInOverview { get; set; }

        [XmlAttributeAttribute("showinmenus")]
        public bool ShowInMenus { get; set; }

        /// <summary>
        /// ShowInWorkSchedules, ShowWorkScheduleStat and ShowWorkScheduleTime likewise take their
        /// property names as attribute names.
        /// </summary>
        [XmlAttributeAttribute]
        public bool ShowInWorkSchedules { get; set; }

        [XmlAttributeAttribute]
        public bool ShowWorkScheduleStat { get; set; }

        [XmlAttributeAttribute]
        public bool ShowWorkScheduleTime { get; set; }

        [XmlAttributeAttribute("color")]
        public string Color { get; set; }

        [XmlAttributeAttribute("isabsent")]
        public bool isAbsent { get; set; }

        /// <summary>
        /// The wire names of this and the next three attributes differ from the property names, so
        /// renaming the properties leaves the XML untouched, while editing the strings changes what
        /// existing XML must contain.
        /// </summary>
        [XmlAttributeAttribute("ismferacabsent")]
        public bool isZENDENIAAbsent { get; set; }

        [XmlAttributeAttribute("ismferacovertime")]
        public bool isZENDENIAOvertime { get; set; }

        [XmlAttributeAttribute("ismferaccontinue")]
        public bool isZENDENIAContinue { get; set; }

        [XmlAttributeAttribute("ismferacminutes")]
        public bool isZENDENIAMinutes { get; set; }

        [XmlAttributeAttribute("countonlyonce")]
        public bool CountOnlyOnce { get; set; }

        /// <summary>
        /// Unlike the other named attributes this one is mixed case, and matching is
        /// case-sensitive, so an attribute spelled all lower case would be ignored.
        /// </summary>
        [XmlAttributeAttribute("decreasePresenceBonus")]
        public bool decreasePresenceBonus { get; set; }

        /// <summary>
        /// Day, week, period and year limits each use the same five attributes: a mode, a time, an
        /// overflow mode, a statistic id for overflow and a notify flag, each read independently.
        /// </summary>
        [XmlAttributeAttribute("daymaxtimemode")]
        public StatPeriodMaxType DayMaxTimeMode { get; set; }

        [XmlAttributeAttribute("daymaxtime")]
        public int DayMaxTime { get; set; }

        [XmlAttributeAttribute("daymaxoverflowmode")]
        public StatPeriodMaxOverflowType DayMaxOverflowMode { get; set; }

        [XmlAttributeAttribute("daymaxoverflowstatid")]
        public int DayMaxOverflowStatId { get; set; }

        [XmlAttributeAttribute("daymaxnotify")]
        public bool DayMaxNotify { get; set; }

        [XmlAttributeAttribute("weekmaxtimemode")]
        public StatPeriodMaxType WeekMaxTimeMode { get; set; }

        [XmlAttributeAttribute("weekmaxtime")]
        public int WeekMaxTime { get; set; }

        [XmlAttributeAttribute("weekmaxoverflowmode")]
        public StatPeriodMaxOverflowType WeekMaxOverflowMode { get; set; }

        [XmlAttributeAttribute("weekmaxoverflowstatid")]
        public int WeekMaxOverflowStatId { get; set; }

        [XmlAttributeAttribute("weekmaxnotify")]
        public bool WeekMaxNotify { get; set; }

        [XmlAttributeAttribute("periodmaxtimemode")]
        public StatPeriodMaxType PeriodMaxTimeMode { get; set; }

        [XmlAttributeAttribute("periodmaxtime")]
        public int PeriodMaxTime { get; set; }

        [XmlAttributeAttribute("periodmaxoverflowmode")]
        public StatPeriodMaxOverflowType PeriodMaxOverflowMode { get; set; }

        [XmlAttributeAttribute("periodmaxoverflowstatid")]
        public int PeriodMaxOverflowStatId { get; set; }

        [XmlAttributeAttribute("periodmaxnotify")]
        public bool PeriodMaxNotify { get; set; }

        [XmlAttributeAttribute("yearmaxtimemode")]
        public StatPeriodMaxType YearMaxTimeMode { get; set; }

        [XmlAttributeAttribute("yearmaxtime")]
        public int YearMaxTime { get; set; }

        [XmlAttributeAttribute("yearmaxoverflowmode")]
        public StatPeriodMaxOverflowType YearMaxOverflowMode { get; set; }

        [XmlAttributeAttribute("yearmaxoverflowstatid")]
        public int YearMaxOverflowStatId { get; set; }

        [XmlAttributeAttribute("yearmaxnotify")]
        public bool YearMaxNotify { get; set; }

        [XmlAttributeAttribute("infotype")]
        public string InfoType { get; set; }

        /// <summary>
        /// DateTime attributes use the xs:dateTime text form; when absent, the dates stay
        /// DateTime.MinValue.
        /// </summary>
        [XmlAttributeAttribute("statisticstartdate")]
        public System.DateTime StatisticStartDate { get; set; }

        [XmlAttributeAttribute("statisticenddate")]
        public System.DateTime StatisticEndDate { get; set; }

        [XmlAttributeAttribute("issickness")]
        public bool isSickness { get; set; }

        [XmlAttributeAttribute("countintimecut")]
        public bool CountInTimeCut { get; set; }

        [XmlAttributeAttribute("countinstandby")]
        public bool CountInStandby { get; set; }

        /// <summary>
        /// Every member from here to the end relies on default naming, so its XML attribute name
        /// equals its property name, including the lower-case "is" prefixes.
        /// </summary>
        [XmlAttributeAttribute]
        public bool isAskHoursDefaultWO { get; set; }

        [XmlAttributeAttribute()]
        public StatHoursType StatHoursCounter { get; set; }

        [XmlAttributeAttribute()]
        public bool isConfirmable { get; set; }

        [XmlAttributeAttribute()]
        public bool isFundExpirable { get; set; }

        [XmlAttributeAttribute]
        public int MonthsUntilExpiration { get; set; }

        [XmlAttributeAttribute]
        public int UseHoursFundId { get; set; }

        [XmlAttributeAttribute()]
        public bool UserEditableInWeeklyView { get; set; }

        [XmlAttributeAttribute()]
        public int StatGroupId { get; set; }

        [XmlAttributeAttribute()]
        public bool NotCountStatGroupSum { get; set; }

        [XmlAttributeAttribute()]
        public bool isWorkPlanStat { get; set; }

        [XmlAttributeAttribute()]
        public bool CountInDayStatistic { get; set; }

        [XmlAttributeAttribute()]
        public bool InterruptWorkdayStreak { get; set; }

        [XmlAttributeAttribute()]
        public bool IsNonDefaultLocation { get; set; }

        [XmlAttributeAttribute()]
        public StatPeriodRoundType PeriodRoundType { get; set; }

        [XmlAttributeAttribute()]
        public int PeriodRoundTime { get; set; }

        [XmlAttributeAttribute()]
        public bool IsPresenceAnnounce { get; set; }
    }
}

/*
 * Describes, as XML under the root request, both a timetable and its intervals. Intervals reuse
 * the same type, so a single class covers the timetable fields (name, memo, calendar, work
 * obligations, display flags) and the interval fields (times, day validity, statistics, automatic
 * entry and exit, lateness). Any element missing from the XML leaves the property at its C#
 * default: 0, false, null, DateTime.MinValue or the enum's zero value. Only ConfirmDelete is set
 * explicitly, and to false, which is the same value it would have anyway.
 */
using Fentevo.Domain;
using static Fentevo.Domain.Timetable;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [XmlRoot("request")]
    public class TimetablesServiceRequest
    {
        public TimetablesServiceRequest()
        {
            this.ConfirmDelete = false;
        }

        [XmlElement("id")]
        public Int32 Id { get; set; }
        [XmlElement("name")]
        public String Name { get; set; }
        [XmlElement("memo")]
        public String Memo { get; set; }
        [XmlElement("button")]
        public Int32 Button { get; set; }
        /// <summary>
        /// The list is recursive: each interval element is parsed as a full
        /// TimetablesServiceRequest. Nested intervals can therefore carry their own Intervals
        /// lists, and any timetable-only fields in them stay at their defaults.
        /// </summary>
        [XmlElement("interval")]
        public List<TimetablesServiceRequest> Intervals { get; set; }
        [XmlElement("confirmdelete")]
        public Boolean ConfirmDelete { get; set; }
        [XmlElement("intervaltypeid")]
        public Int32 IntervalTypeId { get; set; }
        [XmlElement("parent")]
        public Int32 ParentId { get; set; }
        [XmlElement("start")]
        public Int32 StartMin { get; set; }
        [XmlElement("stop")]
        public Int32 StopMin { get; set; }
        /// <summary>
        /// Per-day validity flags. An omitted element reads as false, so a client has to send every
        /// day it wants set to true.
        /// </summary>
        [XmlElement("monday")]
        public Boolean ValidMon { get; set; }
        [XmlElement("tuesday")]
        public Boolean ValidTue { get; set; }
        [XmlElement("wednesday")]
        public Boolean ValidWed { get; set; }
        [XmlElement("thursday")]
        public Boolean ValidThu { get; set; }
        [XmlElement("friday")]
        public Boolean ValidFri { get; set; }
        [XmlElement("saturday")]
        public Boolean ValidSat { get; set; }
        [XmlElement("sunday")]
        public Boolean ValidSun { get; set; }
        [XmlElement("holiday")]
        public Boolean ValidHol { get; set; }
        /// <summary>
        /// These exclusive variants are separate elements, independent of holiday and restday, and
        /// the serializer does not check them against each other.
        /// </summary>
        [XmlElement("holidayexclusive")]
        public Boolean ValidHolEx { get; set; }
        [XmlElement("restday")]
        public Boolean ValidRes { get; set; }
        [XmlElement("restdayexclusive")]
        public Boolean ValidResEx { get; set; }
        [XmlElement("plusday")]
        public Boolean ValidPlu { get; set; }
        /// <summary>
        /// SplitTime has no attribute, but XmlSerializer still maps public read/write properties,
        /// so it travels as an element named SplitTime.
        /// </summary>
        public Boolean SplitTime { get; set; }
        /// <summary>
        /// An unnamed XmlElement takes the property name, so this element must be spelled
        /// StatisticIdCondition with that exact case, unlike the lowercase names used elsewhere.
        /// TimetableId, AllowLatenessCount, ShowHourFundText, MacroId and the properties from
        /// isLunchTimetable down to AccessWhenNotReserved follow the same rule.
        /// </summary>
        [XmlElement()]
        public Int32 StatisticIdCondition { get; set; }
        [XmlElement("statisticid")]
        public Int32 StatisticId { get; set; }
        [XmlElement()]
        public Int32 TimetableId { get; set; }
        [XmlElement("ista")]
        public Boolean IsTA { get; set; }
        [XmlElement("startat")]
        public Int32 StartAt { get; set; }
        /// <summary>
        /// The modifier enums come from Timetable through the using static directive. XmlSerializer
        /// matches enum text by member name and throws on a value it does not recognise.
        /// </summary>
        [XmlElement("startatmodifier")]
        public StartAtModifierType StartAtModifier { get; set; }
        [XmlElement("stopat")]
        public Int32 StopAt { get; set; }
        [XmlElement("stopatmodifier")]
        public StopAtModifierType StopAtModifier { get; set; }
        [XmlElement("autofrom")]
        public Int32 AutoFrom { get; set; }
        [XmlElement("autoto")]
        public Int32 AutoTo { get; set; }
        [XmlElement("autofrommodifier")]
        public AutoFromModifierType AutoFromModifier { get; set; }
        [XmlElement("autotomodifier")]
        public AutoToModifierType AutoToModifier { get; set; }
        [XmlElement("maxduration")]
        public Int32 MaxDuration { get; set; }
        [XmlElement("maxcount")]
        public Int32 MaxCount { get; set; }
        [XmlElement("maxdurationmodifier")]
        public MaxDurationModifierType MaxDurationModifier { get; set; }
        [XmlElement("latenessinterval")]
        public Int32 LatenessInterval { get; set; }
        [XmlElement("repeatlate")]
        public Boolean RepeatLate { get; set; }
        [XmlElement("alwayslate")]
        public Boolean AlwaysLate { get; set; }
        [XmlElement()]
        public Boolean AllowLatenessCount { get; set; }
        /// <summary>
        /// A Single, so fractional percentages are accepted.
        /// </summary>
        [XmlElement("wopercent")]
        public Single WoPercent { get; set; }
        [XmlElement("addentry")]
        public Boolean AddEntry { get; set; }
        [XmlElement("addexit")]
        public Boolean AddExit { get; set; }
        [XmlElement("addentryinterval")]
        public Int32 AddEntryInterval { get; set; }
        [XmlElement("addexitinterval")]
        public Int32 AddExitInterval { get; set; }
        [XmlElement("addentrytime")]
        public Int32 AddEntryTime { get; set; }
        [XmlElement("addexittime")]
        public Int32 AddExitTime { get; set; }
        [XmlElement("color")]
        public Int32 Color { get; set; }
        [XmlElement("rgbcolor")]
        public string RgbColor { get; set; }
        /// <summary>
        /// One Int32 per weekday plus woho, read independently of the day validity flags above.
        /// </summary>
        [XmlElement("womo")]
        public Int32 WoMo { get; set; }
        [XmlElement("wotu")]
        public Int32 WoTu { get; set; }
        [XmlElement("wowe")]
        public Int32 WoWe { get; set; }
        [XmlElement("woth")]
        public Int32 WoTh { get; set; }
        [XmlElement("wofr")]
        public Int32 WoFr { get; set; }
        [XmlElement("wosa")]
        public Int32 WoSa { get; set; }
        [XmlElement("wosu")]
        public Int32 WoSu { get; set; }
        [XmlElement("woho")]
        public Int32 WoHo { get; set; }
        [XmlElement("averageworkobligation")]
        public Int32 AverageWorkObligation { get; set; }
        /// <summary>
        /// The wire name is countleavebyhours, even though the property is spelled
        /// CoutLeaveByHours. Clients have to send the element name.
        /// </summary>
        [XmlElement("countleavebyhours")]
        public Boolean CoutLeaveByHours { get; set; }
        [XmlElement("calendarid")]
        public Int32 CalendarId { get; set; }
        [XmlElement("showsaldotext")]
        public Boolean ShowSaldoText { get; set; }
        [XmlElement("showsumtext")]
        public Boolean ShowSumText { get; set; }
        [XmlElement("showeventtext")]
        public Boolean ShowEventText { get; set; }
        [XmlElement()]
        public Boolean ShowHourFundText { get; set; }
        [XmlElement("ismultiday")]
        public Boolean isMultiDay { get; set; }
        [XmlElement("nowostatid")]
        public Int32 NoWOStatId { get; set; }
        [XmlElement("wo0ignorehd")]
        public Boolean Wo0IgnoreHd { get; set; }
        [XmlElement("shiftplanning")]
        public Boolean ShiftPlanning { get; set; }
        [XmlElement("lunchcountmode")]
        public LunchCountModeType LunchCountMode { get; set; }
        [XmlElement("drivecountmode")]
        public DriveCountModeType DriveCountMode { get; set; }
        [XmlElement("action")]
        public Int32 Action { get; set; }
        [XmlElement()]
        public Int32 MacroId { get; set; }
        [XmlElement("permit")]
        public Boolean Permit { get; set; }
        /// <summary>
        /// These are non-nullable DateTime values read in xs:dateTime form. If the element is
        /// omitted, the value stays DateTime.MinValue rather than null.
        /// </summary>
        [XmlElement("seasonstartdate")]
        public DateTime SeasonStartDate { get; set; }
        [XmlElement("seasonenddate")]
        public DateTime SeasonEndDate { get; set; }
        /// <summary>
        /// The element name is isLunchTimetable, with a lowercase i, because it is taken from the
        /// property.
        /// </summary>
        [XmlElement()]
        public Boolean isLunchTimetable { get; set; }
        [XmlElement()]
        public Int32 MinDaySumCondition { get; set; }
        [XmlElement()]
        public Int32 MaxDaySumCondition { get; set; }
        [XmlElement()]
        public Boolean isReservationTimetable { get; set; }
        [XmlElement()]
        public TimetableType Type { get; set; }

        [XmlElement()]
        public Boolean StrictMode { get; set; }
        [XmlElement()]
        public Int32 DayOffset { get; set; }
        [XmlElement()]
        public Boolean AddEntryInsteadOfOverwrite { get; set; }
        [XmlElement()]
        public Boolean CloseOpenInterval { get; set; }
        [XmlElement()]
        public Int32 LcdLinesContentId { get; set; }
        [XmlElement()]
        public String Code { get; set; }
        [XmlElement()]
        public Boolean AccessWhenNotReserved { get; set; }

    }
}

/*
 * Carries the filter settings of an error report as one XML document rooted at errorreportfilters,
 * with a nested ReportDayFilters element for weekday and day-type choices. Most filters are a bool
 * switch next to an int value of the same stem, both stored as XML attributes, and two id lists
 * are stored as repeated child elements. Nothing in this file checks or applies the filters; the
 * classes only move the settings between XML and objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("errorreportfilters")]
    public class ReportErrorFilters
    {
        /// <summary>
        /// Both id lists start empty rather than null, so callers can add to them or loop over them
        /// right after construction. An empty list writes no intervalid or statisticid elements.
        /// </summary>
        public ReportErrorFilters()
        {
            IntervalId = new List<int>();
            StatisticId = new List<int>();
        }


        [XmlAttribute("isnotpresent")]
        public bool IsNotPresent { get; set; }
        [XmlAttribute("isonlyentry")]
        public bool IsOnlyEntry { get; set; }
        [XmlAttribute("isshortinterval")]
        public bool IsShortInterval { get; set; }
        [XmlAttribute("isentryerror")]
        public bool IsEntryError { get; set; }
        [XmlAttribute("isexiterror")]
        public bool IsExitError { get; set; }
        [XmlAttribute("isdifferentlocation")]
        public bool IsDifferentLocation { get; set; }
        /// <summary>
        /// This attribute has no explicit name, so XmlSerializer uses the property name exactly as
        /// written (ExpiredPublicTransportReceipt, not lowercase). Renaming such a property changes
        /// the stored XML, and values in documents written earlier are then ignored on reading,
        /// leaving the default false or 0.
        /// </summary>
        [XmlAttribute]
        public bool ExpiredPublicTransportReceipt { get; set; }
        [XmlAttribute]
        public bool IsUnconfirmedDriveRoute { get; set; }
        [XmlAttribute]
        public bool NoRouteForEntryExit { get; set; }

        /// <summary>
        /// Each comparison filter is a pair of separate attributes: an Is... bool and an int of the
        /// same stem, such as issumless and sumless. The int is written even when its bool is
        /// false, so a stored threshold survives being switched off.
        /// </summary>
        [XmlAttribute("issumless")]
        public bool IsSumLess { get; set; }
        [XmlAttribute("sumless")]
        public int SumLess { get; set; }
        [XmlAttribute("issumgreater")]
        public bool IsSumGreater { get; set; }
        [XmlAttribute("sumgreater")]
        public int SumGreater { get; set; }
        [XmlAttribute("isovertimeless")]
        public bool IsOvertimeLess { get; set; }
        [XmlAttribute("overtimeless")]
        public int OvertimeLess { get; set; }
        [XmlAttribute("isovertimegreater")]
        public bool IsOvertimeGreater { get; set; }
        [XmlAttribute("overtimegreater")]
        public int OvertimeGreater { get; set; }
        [XmlAttribute("isstimulationless")]
        public bool IsStimulationLess { get; set; }
        [XmlAttribute("stimulationless")]
        public int StimulationLess { get; set; }
        [XmlAttribute("isstimulationgreater")]
        public bool IsStimulationGreater { get; set; }
        [XmlAttribute("stimulationgreater")]
        public int StimulationGreater { get; set; }
        [XmlAttribute("istransferless")]
        public bool IsTransferLess { get; set; }
        [XmlAttribute("transferless")]
        public int TransferLess { get; set; }
        [XmlAttribute("istransfergreater")]
        public bool IsTransferGreater { get; set; }
        [XmlAttribute("transfergreater")]
        public int TransferGreater { get; set; }
        [XmlAttribute("isperiodsaldoless")]
        public bool IsPeriodSaldoLess { get; set; }
        [XmlAttribute("periodsaldoless")]
        public int PeriodSaldoLess { get; set; }
        [XmlAttribute("isperiodsaldogreater")]
        public bool IsPeriodSaldoGreater { get; set; }
        [XmlAttribute("periodsaldogreater")]
        public int PeriodSaldoGreater { get; set; }
        [XmlAttribute("isperiodsumless")]
        public bool IsPeriodSumLess { get; set; }
        [XmlAttribute("periodsumless")]
        public int PeriodSumLess { get; set; }
        [XmlAttribute("isperiodsumgreater")]
        public bool IsPeriodSumGreater { get; set; }
        [XmlAttribute("periodsumgreater")]
        public int PeriodSumGreater { get; set; }
        [XmlAttribute("issaldoless")]
        public bool IsSaldoLess { get; set; }
        [XmlAttribute("saldoless")]
        public int SaldoLess { get; set; }
        [XmlAttribute("issaldogreater")]
        public bool IsSaldoGreater { get; set; }
        [XmlAttribute("saldogreater")]
        public int SaldoGreater { get; set; }

        /// <summary>
        /// Each id is written as its own intervalid element directly under the root, with no
        /// wrapping list element, in list order.
        /// </summary>
        [XmlElement("intervalid")]
        public List<int> IntervalId { get; set; }

        [XmlElement("statisticid")]
        public List<int> StatisticId { get; set; }

        [XmlAttribute("isconfirmedworktime")]
        public bool IsConfirmedWorktime { get; set; }

        /// <summary>
        /// These saldo-on-day and day-saldo pairs take their property names as attribute names,
        /// unlike the lowercase pairs above, so their XML names follow any rename.
        /// </summary>
        [XmlAttribute]
        public bool IsSaldoOnDayLess { get; set; }
        [XmlAttribute]
        public int SaldoOnDayLess { get; set; }
        [XmlAttribute]
        public bool IsSaldoOnDayGreater { get; set; }
        [XmlAttribute]
        public int SaldoOnDayGreater { get; set; }
        [XmlAttribute]
        public bool IsDaySaldoLess { get; set; }
        [XmlAttribute]
        public int DaySaldoLess { get; set; }
        [XmlAttribute]
        public bool IsDaySaldoGreater { get; set; }
        [XmlAttribute]
        public int DaySaldoGreater { get; set; }
        [XmlAttribute]
        public bool ShowOnlyDaysWithWorkObligation { get; set; }
        /// <summary>
        /// The constructor leaves this null. While it is null XmlSerializer writes no
        /// ReportDayFilters element, and after reading XML without that element it stays null, so
        /// readers must check for it.
        /// </summary>
        [XmlElement]
        public ReportDayFilters ReportDayFilters {  get; set; }
    }
    /// <summary>
    /// Appears inside ReportErrorFilters as an element named after the property. Each flag is an
    /// attribute named exactly as its property and reads as false when it is missing from the XML.
    /// </summary>
    [XmlRoot]
    public class ReportDayFilters
    {
        [XmlAttribute]
        public bool ShowMondays{ get; set; }
        [XmlAttribute]
        public bool ShowTuesdays { get; set; }
        [XmlAttribute]
        public bool ShowWednesdays { get; set; }
        [XmlAttribute]
        public bool ShowThursdays { get; set; }
        [XmlAttribute]
        public bool ShowFridays { get; set; }
        [XmlAttribute]
        public bool ShowSaturdays { get; set; }
        [XmlAttribute]
        public bool ShowSundays { get; set; }
        [XmlAttribute]
        public bool ShowHolidays { get; set; }
        [XmlAttribute]
        public bool HolidaysExculding { get; set; }
        [XmlAttribute]
        public bool ShowRestDays { get; set; }
        [XmlAttribute]
        public bool RestDayExcluding { get; set; }
    }
}

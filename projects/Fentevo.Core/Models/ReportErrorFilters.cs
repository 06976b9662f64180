/*
 * Holds error report filter options, serialized as the errorreportfilters element. Each int
 * threshold is paired with a bool Is flag of the same stem, such as IsSumLess with SumLess. These
 * pairs cover sum, overtime, stimulation, transfer, saldo, period saldo, period sum, saldo on day
 * and day saldo. The other bools are standalone conditions. IntervalId and StatisticId become
 * repeated child elements, and the constructor allocates both lists, while ReportDayFilters is a
 * nested element left null until assigned.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("errorreportfilters")]
public class ReportErrorFilters
{
    public ReportErrorFilters()
    {
        this.IntervalId = new List<int>();
        this.StatisticId = new List<int>();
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
    /// This attribute and the next two use no explicit name, so each XML attribute name equals its
    /// property name, for example ExpiredPublicTransportReceipt.
    /// </summary>
    [XmlAttribute]
    public bool ExpiredPublicTransportReceipt { get; set; }

    [XmlAttribute]
    public bool IsUnconfirmedDriveRoute { get; set; }

    [XmlAttribute]
    public bool NoRouteForEntryExit { get; set; }

    /// <summary>
    /// The flag and its threshold are separate attributes; SumLess is serialized whether or not
    /// IsSumLess is set, and both default to false and 0.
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
    /// Each id is written as its own intervalid element, so ids 4 and 7 give two elements and an
    /// empty list writes none.
    /// </summary>
    [XmlElement("intervalid")]
    public List<int> IntervalId { get; set; }

    [XmlElement("statisticid")]
    public List<int> StatisticId { get; set; }


    // Issue 1306 (atrribute name is analogical to older code)
    [XmlAttribute("isconfirmedworktime")]
    public bool IsConfirmedWorktime { get; set; }

    // Issue 1540 (atrribute name is analogical to older code)
    [XmlAttribute]
    public bool IsSaldoOnDayLess { get; set; }

    /// <summary>
    /// From here on, the thresholds use unnamed attributes, so their XML names match the property
    /// names exactly.
    /// </summary>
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

    // Option to show only days with work obligation (by default is off)
    [XmlAttribute]
    public bool ShowOnlyDaysWithWorkObligation { get; set; }

    /// <summary>
    /// The constructor does not allocate this, so it stays null and is left out of the XML until a
    /// caller assigns it.
    /// </summary>
    [XmlElement]
    public ReportDayFilters ReportDayFilters { get; set; }
}

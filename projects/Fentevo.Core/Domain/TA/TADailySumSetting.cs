using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain.TA;

/// <summary>
/// The TADailySumSetting class.
/// </summary>
[XmlRoot]
[DBTable]
public class TADailySumSetting : FentevoObject
{
    // The TADailySumType enumeration - Comming compensation | Compensation | Edit | Leave Standard | Leave Out | Leave Additional | Leave Imported | Leave Sick | Leave Medical...
    [XmlAttribute]
    [Property]
    public TADailySumType SumType { get; set; }

    // Name of the sum type, default "Leave Standard", "Leave Additional"...
    [XmlIgnoreIgnore]
    [JsonIgnore]
    [Property]
    public string Name { get; set; }

    // Description of the sum type
    [XmlIgnoreIgnore]
    [JsonIgnore]
    [Property]
    public string Description { get; set; }

    // Icon name for the UI
    [XmlIgnoreIgnore]
    [JsonIgnore]
    [Property]
    public string IconName { get; set; }

    // Foreign Key
    [XmlElement(IsNullable = true)]
    [Property(ForeignKey = typeof(Statistic), Index = "IX_TADailySumSets_StatisticId")]
    public int? StatisticId { get; set; } // Optional, used to get a Name and Description from Statistic object

    // Optional, used to set next period TADailySum to specific value count or minutes
    [XmlElement(IsNullable = true)]
    [Property]
    public int? CountAfter { get; set; }

    // Determined if UI should show and allow changing this value - DayCount, DayMinutes
    [XmlAttribute]
    [Property]
    public bool ShowCount { get; set; }

    // To allow changing DayCount and DayMinutes - Default ( DayCount = 1, DayMinutes = leave hours per day )
    [XmlAttribute]
    [Property]
    public bool ShowMinutes { get; set; }

    // Optional, used to set lower limit to (DayCount, DayMinutes) - If saved value is lower, lower limit value is used
    [XmlElement(IsNullable = true)]
    [Property]
    public int? LowerLimitCount { get; set; }

    [XmlElement(IsNullable = true)]
    [Property]
    public int? LowerLimitMinutes { get; set; }

    // Optional, used to set upper limit to (DayCount, DayMinutes) - If saved value is higher, upper limit value is used
    [XmlElement(IsNullable = true)]
    [Property]
    public int? UpperLimitCount { get; set; }

    [XmlElement(IsNullable = true)]
    [Property]
    public int? UpperLimitMinutes { get; set; }

    // Sets the period (of DayCount, DayMinutes) - The TADailySumPeriodType enumeration - Yearly | Manual | Monthly | Weekly | Single ...
    [XmlAttribute]
    [Property]
    public TADailySumPeriodType PeriodType { get; set; }

    // Additional seting - From and To Months/Days export prevjious years
    [XmlAttribute]
    [Property]
    public int PeriodTypeFromMonths { get; set; }

    // For example, ED, PO, SD, SO count backward from the 1st April so - 7 + 11 =20 from previous sum
    [XmlAttribute]
    [Property]
    public int PeriodTypeFromDays { get; set; }

    // For example, ED, PO, SD, SO count -11 forward from the last date so - - 7 -11 = -18 from the current sum
    [XmlAttribute]
    [Property]
    public int PeriodTypeToMonths { get; set; }

    // Used for numbers of newly count days, week, monts
    [XmlAttribute]
    [Property]
    public int PeriodTypeToDays { get; set; }

    // Worktime of specifed StatisticId leave calculation - if unspecifed Worktime.IsLeaveStandard, .IsLeaveAdditional, .IsLeaveSick, .IsLeaveMedical, ...
    public bool IsValid(TADailySumPeriod period, Statistic statistic, DateTime date)
    {
        // 1) If statisticId is specified =>
        if (StatisticId is not null)
            // Return true - if this setting uses this statistic
            return StatisticId == statistic.Id;
        // 2) if the statistic value is standardized and setting StatisticId is not defined...
        else
        {
            // 1) Get the start date of leave validity
            DateTime dateFrom = GetStartDay(period);

            // 2) Return true if the worktimes record should be processed by this setting
            return (statistic.CountLeave && dateFrom.Year >= date.Year) // - calculate CountLeave = true  
                || (statistic.CountOldLeave && dateFrom.Year < date.Year) // - calculate CountOldLeave = true 
                || (statistic.CountPreviousLeave && dateFrom.Year < (date.Year - 1)); // - calculate CountPreviousLeave = true 
        }
    }

    /// <summary>
    /// Manual and Daily both return the day itself; Single returns MinValue, which callers use as
    /// an unbounded start.
    /// </summary>
    public DateTime GetStartDay(DateTime date)
    {
        switch (PeriodType)
        {
            case TADailySumPeriodType.Manual:
                return date.Date;
            case TADailySumPeriodType.Single:
                return DateTime.MinValue;
            case TADailySumPeriodType.Yearly:
                return date.GetFirstDayOfYear();
            case TADailySumPeriodType.Monthly:
                return date.GetFirstDayOfMonth();
            case TADailySumPeriodType.Weekly:
                return date.GetFirstDayOfWeek();
            case TADailySumPeriodType.Daily:
                return date.Date;
            default:
                // Any new period type must be added here, or calls will throw.
                throw new ArgumentOutOfRangeException(nameof(PeriodType), PeriodType, "Period type is not supported!");
        }
    }

    /// <summary>
    /// This reverses the From offsets applied when the period was built, but because AddMonths
    /// clamps month ends, the result need not be the exact original start.
    /// </summary>
    public DateTime GetStartDay(TADailySumPeriod period)
    {
        DateTime date = period.DateFrom;
        date = date.AddMonths(-PeriodTypeFromMonths);
        return date.AddDays(-PeriodTypeFromDays);
    }

    /// <summary>
    /// Returns the first period start on or after the date moved back by the To offsets; it snaps
    /// down and then steps forward one period if it snapped before that date.
    /// </summary>
    public DateTime GetInitialPeriod(DateTime date)
    {
        DateTime date2 = date.AddMonths(-PeriodTypeToMonths).AddDays(-PeriodTypeToDays);
        DateTime date1 = GetStartDay(date2);
        // For Single the start is MinValue, so the next period gives MaxValue.
        if (date1 < date2)
            return GetNextPeriod(date1);
        return date1;
    }

    /// <summary>
    /// This mirrors GetStartDay(TADailySumPeriod) but begins from any date and snaps to the period
    /// start.
    /// </summary>
    public DateTime GetFinalPeriod(DateTime date)
    {
        DateTime date2 = date.AddMonths(-PeriodTypeFromMonths).AddDays(-PeriodTypeFromDays);
        DateTime date1 = GetStartDay(date2);
        return date1;
    }

    public DateTime GetPreviousPeriod(DateTime date)
    {
        switch (PeriodType)
        {
            // Manual has no fixed length, so stepping a manual period in either direction throws.
            case TADailySumPeriodType.Manual:
                break;
            // Single has one period only, so both the previous and the next step give MaxValue.
            case TADailySumPeriodType.Single:
                return DateTime.MaxValue;
            case TADailySumPeriodType.Yearly:
                return date.AddYears(-1);
            case TADailySumPeriodType.Monthly:
                return date.AddMonths(-1);
            case TADailySumPeriodType.Weekly:
                return date.AddDays(-7);
            case TADailySumPeriodType.Daily:
                return date.AddDays(-1);
        }
        throw new ArgumentOutOfRangeException(nameof(PeriodType), PeriodType, "Period type is not supported!");
    }

    public DateTime GetNextPeriod(DateTime date)
    {
        switch (PeriodType)
        {
            case TADailySumPeriodType.Manual:
                break;
            case TADailySumPeriodType.Single:
                return DateTime.MaxValue;
            case TADailySumPeriodType.Yearly:
                return date.AddYears(1);
            case TADailySumPeriodType.Monthly:
                return date.AddMonths(1);
            case TADailySumPeriodType.Weekly:
                return date.AddDays(7);
            case TADailySumPeriodType.Daily:
                return date.AddDays(1);
        }
        throw new ArgumentOutOfRangeException(nameof(PeriodType), PeriodType, "Period type is not supported!");
    }

    public override string ToString()
    {
        return $"{SumType} [{Id}]";
    }
}

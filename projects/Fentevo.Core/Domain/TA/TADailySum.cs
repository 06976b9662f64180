using System;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// The TADailySum class.
/// </summary>
[XmlRoot]
[DBTable]
public class TADailySum
{
    // PK
    [XmlAttribute]
    [PrimaryKey]
    public int Id { get; set; }

    // Foreign Key
    [XmlAttribute]
    [Property(ForeignKey = typeof(User), Index = "IX_TADailySums_UserId")]
    public int UserId { get; set; }

    // startday of the value - of week, month, year, whatever - 2023-10-31
    [XmlAttribute]
    [Property(Index = "IX_TADailySums_startDay")]
    public DateTime startDay { get; set; }

    // Record type - MIN – auto created when opening a new year (count = previus.closingCount and minutes = previus.chlosingCount), MAN – created manually = with worktime, CHANGE – created and saved by change of a worktime (count = previus.closingCount delta, minutes = previus.minutes delta), 
    [XmlAttribute]
    [Property]
    public TADailySumRecordType RecordType { get; set; }

    // Foreign Key
    [XmlAttribute]
    [Property(ForeignKey = typeof(TADailySumSetting), Index = "IX_TADailySums_SettingId")]
    public int TADailySumSettingId { get; set; } // Settings object might not exists when TADailySum is deleted 

    // Count = 1 for day, 7 for work standard week, and 15.5 for 15 work standard week - legacy 
    [XmlAttribute]
    [Property]
    public int DayCount { get; set; }

    [XmlAttribute]
    [Property]
    public int DayMinutes { get; set; }

    [XmlIgnoreIgnore]
    [JsonIgnore]
    public string DayToString => ToString(DayCount, DayMinutes);

    // Initial count and minutes from previous or first day, month, year of calculation
    [XmlAttribute]
    [Property]
    public int InitialCount { get; set; }

    [XmlAttribute]
    [Property]
    public int InitialMinutes { get; set; }

    [XmlIgnoreIgnore]
    [JsonIgnore]
    public string InitialToString => ToString(InitialCount, InitialMinutes);

    // Closing balance after this rule applies – DayCount + InitialCount
    [XmlAttribute]
    [Property]
    public int ClosingCount { get; set; }

    [XmlAttribute]
    [Property]
    public int ClosingMinutes { get; set; }

    [XmlIgnoreIgnore]
    [JsonIgnore]
    public string ClosingToString => ToString(ClosingCount, ClosingMinutes);

    // Foreign Key
    [XmlAttribute]
    [Property(ForeignKey = typeof(TADailySumPeriod), Index = "IX_TADailySums_PeriodId")]
    public int TADailySumPeriodId { get; set; }

    [XmlIgnoreIgnore]
    [JsonIgnore]
    public string Values => $"{ClosingToString}/{DayToString}/{InitialToString}";

    public TADailySum() { }

    public TADailySum(int userId, int settingId, int periodId, DateTime date)
    {
        UserId = userId;
        // Only the day is kept, so sums for one day share one start key.
        startDay = date.Date;
        RecordType = TADailySumRecordType.Change;
        TADailySumSettingId = settingId;
        TADailySumPeriodId = periodId;
    }

    public override string ToString()
    {
        return $"{Id}|{UserId}|{TADailySumSettingId}|{TADailySumPeriodId}|{startDay:s}";
    }

    /// <summary>
    /// Formats a count with optional signed hours and minutes, for example count 3 and minutes 90
    /// give "3+01:30", and minutes 0 give just "3".
    /// </summary>
    private static string ToString(int count, int minutes)
        => $"{count}{(minutes == 0 ? string.Empty : $"{minutes / 60:+00;-00}{minutes % 60:\\:00}")}";

    /// <summary>
    /// Day masters take one whole day unless leave is counted by hours, and intervals take their
    /// sumtime; any other record type leaves the sum untouched.
    /// </summary>
    public void DecrementStandardLeave(Worktime worktime, Timetable timetable, int workObligation)
    {
        switch(worktime.master)
        {
            case WorktimesRecordType.DayMaster:
            case WorktimesRecordType.SecondaryDayMaster:
                if (timetable.CoutLeaveByHours)
                    DecrementStandardLeave(timetable.LeaveDayHours, workObligation);
                else
                    DayCount--;
                break;


            case WorktimesRecordType.Interval:
                // Intervals use the work obligation as the day length only when leave is not
                // counted by hours and the obligation is positive.
                if (timetable.CoutLeaveByHours || !(workObligation > 0))
                    DecrementStandardLeave(timetable.LeaveDayHours, worktime.sumtime);
                else
                    DecrementStandardLeave(workObligation, worktime.sumtime);
                break;
        }
    }

    /// <summary>
    /// Rounds the minutes past InitialMinutes up to whole leave days and puts the unused part back
    /// into DayMinutes; leaveDayHours must be positive.
    /// </summary>
    private void DecrementStandardLeave(int leaveDayHours, int dayMinutes)
    {
        // Example: leaveDayHours 480, dayMinutes 600 and InitialMinutes 0 give ceil(600/480) = 2
        // days.
        int dayCount = (int)Math.Ceiling((double)Math.Max(dayMinutes - InitialMinutes, 0) / leaveDayHours);
        DayCount -= dayCount;
        // For that example DayMinutes rises by 2*480-600 = 360, the unused remainder of the second
        // day.
        DayMinutes += dayCount * leaveDayHours - dayMinutes;
    }

    /// <summary>
    /// This is a shallow copy, and since every stored member is a value type or string, changing
    /// the copy leaves the original unchanged.
    /// </summary>
    public TADailySum Clone() => MemberwiseClone() as TADailySum;
}

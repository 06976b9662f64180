/*
 * Persisted date window in which one user's daily sums for one setting apply. The three-argument
 * constructor copies both ids and derives the window from the setting's start day for the given
 * date.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// Class TADailySumPeriod
/// </summary>
[XmlRoot]
[DBTable]
public class TADailySumPeriod
{
    // PK
    [XmlAttribute]
    [PrimaryKey]
    public int Id { get; set; }

    // Foreign Key
    [XmlAttribute]
    [Property(ForeignKey = typeof(User), Index = "IX_TADailySumPeriods_UserId")]
    public int UserId { get; set; }

    // Foreign Key
    [XmlAttribute]
    [Property(ForeignKey = typeof(TADailySumSetting), Index = "IX_TADailySumPeriods_SettingId")]
    public int TADailySumSettingId { get; set; } // Local copy of the Setting

    [XmlAttribute]
    [Property(Index = "IX_TADailySumPeriods_DateFrom")]
    public DateTime DateFrom { get; set; }

    [XmlAttribute]
    [Property(Index = "IX_TADailySumPeriods_DateTo")]
    public DateTime DateTo { get; set; }

    public TADailySumPeriod() { }

    public TADailySumPeriod(User user, TADailySumSetting setting, DateTime date)
    {
        UserId = user.Id;
        TADailySumSettingId = setting.Id;
        // The window starts out spanning all dates. It stays so when the start day is
        // DateTime.MinValue, as GetStartDay returns for Single periods, because the check below is
        // strict.
        DateFrom = DateTime.MinValue.Date;
        DateTo = DateTime.MaxValue.Date;
        DateTime startDay = setting.GetStartDay(date);
        if(startDay > DateFrom && startDay < DateTo)
        {
            // The offsets are added here, while the setting's GetStartDay(period) subtracts them.
            // Example: Yearly, FromMonths 3, date 2024-06-10 gives start 2024-01-01 and DateFrom
            // 2024-04-01.
            DateFrom = startDay.AddMonths(setting.PeriodTypeFromMonths).AddDays(setting.PeriodTypeFromDays);

            DateTo = startDay.AddMonths(setting.PeriodTypeToMonths).AddDays(setting.PeriodTypeToDays);
        }
    }

    public override string ToString()
    {
        return $"{Id}|{UserId}|{TADailySumSettingId}|{DateFrom:s}|{DateTo:s}";
    }
}

namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// The values are likely persisted with change records, so new properties should take new
    /// numbers, never reuse old ones.
    /// </summary>
    public enum TaChangeProperties
    {
        Undefined = 0,
        Statistic = 1,
        Entry = 2,
        Exit = 3,
        Location = 4,
        ShiftTimetable = 5,
        Interval = 6,
        HardwareEvent = 7,
        DriveCount = 8,
        LunchCount = 9,
        Lunch2Count = 10,
        DailySum = 11,
        AutomaticStatistic = 12,
        LeaveAnnounce = 13,
        PresenceAnnounce = 14,
        Permit = 15,
        OvertimeAnnounce = 16,
        Command = 17,
    }
}

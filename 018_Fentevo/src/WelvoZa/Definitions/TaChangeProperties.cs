namespace Fentevo.FentevoLib.Definitions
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
        AM_timetable = 18,
        EventTime = 19,
        HandDriveCount = 20,
        HandLunch2Count = 21,
        HandLunchCount = 22,
        HardwareEventTime = 23,
        IgnoreEvent = 24,
        IgnoreInTA = 25,
        IN_TIME = 26,
        INTERVAL = Interval,
        InTime = IN_TIME,
        InTimeDelete = 27,
        OUT_TIME = 28,
        OutTime = OUT_TIME,
        OutTimeDelete = 29,
        Properties = 30,
        STAT = 31,
        Stat = STAT,
        StatEventInterval = 32,
        TAEE_event = 33,
        Timetable = 34,
        Type = 35,
    }
}

/*
 * Numbers the parts of a TA record that a change can touch, 1 to 17 with Undefined at 0; every
 * member after Command is an alias for one of these.
 */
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
        AM_timetable = ShiftTimetable,
        EventTime = HardwareEvent,
        HandDriveCount = DriveCount,
        HandLunch2Count = Lunch2Count,
        HandLunchCount = LunchCount,
        HardwareEventTime = HardwareEvent,
        IgnoreEvent = HardwareEvent,
        IgnoreInTA = Command,
        IN_TIME = Entry,
        INTERVAL = Interval,
        /// <summary>
        /// InTime points to IN_TIME, which points to Entry, so InTime, IN_TIME and InTimeDelete are
        /// all 2; OutTime works the same way for Exit, 3.
        /// </summary>
        InTime = IN_TIME,
        InTimeDelete = Entry,
        OUT_TIME = Exit,
        OutTime = OUT_TIME,
        OutTimeDelete = Exit,
        /// <summary>
        /// Properties is 7, one of six names for HardwareEvent.
        /// </summary>
        Properties = HardwareEvent,
        STAT = Statistic,
        Stat = STAT,
        StatEventInterval = Statistic,
        TAEE_event = HardwareEvent,
        Timetable = ShiftTimetable,
        Type = PresenceAnnounce,
    }
}

/*
 * Numbers each kind of TA change; every member from AddSecondaryStatisticToInterval on is an alias
 * that reuses an earlier number, so the aliases add no new actions.
 */
namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Actions are grouped by tens: statistics, day edits, intervals, recalculation, overtime and
    /// ignore flags. New actions belong in their group's range.
    /// </summary>
    public enum TaChangeActions
    {
        Undefined = 0,
        StatChange = 1,
        AdditionalStatAdd = 2,
        AdditionalStatRemove = 3,
        StatPeriodChange = 4,
        /// <summary>
        /// The statistics group ends at 5, so 6 to 9 are still free within its range.
        /// </summary>
        StatAdditionalAddPeriod = 5,

        DayEdit = 10,
        DayAddAdditionalEntry = 11,
        SetLunchAndDriveCount = 12,
        DayEntryDelete = 13,
        DayExitDelete = 14,

        IntervalAdd = 20,
        IntervalRemove = 21,
        IntervalEdit = 22,

        RecalculateStats = 30,
        RecalculateEvents = 31,
        RecalculatePeriod = 32,
        RecalculateYearTransfer = 33,
        
        SetOvertimeAndTransfer = 40,
        SetDataForYear = 41,

        IgnoreEventChange = 50,
        /// <summary>
        /// AddManualEvent sits in the fifties with the ignore flags; CaseChangeManually and
        /// TaAddHardwareEvent are aliases of its value 51.
        /// </summary>
        AddManualEvent = 51,
        IgnoreAutomaticStatisticChange = 52,

        IgnoreLeaveAnnounceChange = 53,
        IgnorePresenceAnnounceChange = 54,
        IgnorePermitChange = 55,
        IgnoreOvertimeAnnounceChange = 56,
        IgnoreCommandChange = 57,
        AddSecondaryStatisticToInterval = AdditionalStatAdd,
        CaseChangeManually = AddManualEvent,
        ChangeIntervalStatistics = StatChange,
        DeleteIntervalOrDay = IntervalRemove,
        HandDrive = SetLunchAndDriveCount,
        IGNORE = IgnoreEventChange,
        IgnoreAutomaticStatistic = IgnoreAutomaticStatisticChange,
        IgnoreCommand = IgnoreCommandChange,
        IgnoreLeaveAnnounce = IgnoreLeaveAnnounceChange,
        IgnoreOvertimeAnnounce = IgnoreOvertimeAnnounceChange,
        IgnorePermit = IgnorePermitChange,
        /// <summary>
        /// IGNORE, IgnorePunches and TAEE all resolve to IgnoreEventChange, value 50.
        /// </summary>
        IgnorePunches = IgnoreEventChange,
        TaAddHardwareEvent = AddManualEvent,
        TAEE = IgnoreEventChange,
        /// <summary>
        /// UpdateLeaveAnnounce equals 54, the same as IgnorePresenceAnnounceChange, not the
        /// leave-announce flag at 53.
        /// </summary>
        UpdateLeaveAnnounce = IgnorePresenceAnnounceChange,
        YearTransfer = RecalculateYearTransfer,
    }
}

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The interval sets a new timetable can be created with (AddTimetableRequest.IntervalTemplate,
    /// TimetablesRepository.AddIntervalsToTimetableByTemplate). WorkNoBreakOnly adds none.
    /// </summary>
    public enum TimetableIntervalTemplateType
    {
        WorkNoBreakOnly = 0,
        WorkNoBreakFollowedByAbsenceFramed = 1,
        WorkBreakWorkFramed = 2,
    }
}

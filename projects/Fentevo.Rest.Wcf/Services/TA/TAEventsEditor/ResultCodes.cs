namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    /// <summary>
    /// Status codes of the interval updates (TAEventsEditorService.UpdateWorktime.cs), by the numbers of TAEventsEditorResponse.
    /// </summary>
    internal static class ResultCodes
    {
        public const int UnknownUser = TAEventsEditorResponse.UnknownUser;
        public const int UnknownInterval = TAEventsEditorResponse.IntervalNotFound;
        public const int UnknownStatistic = TAEventsEditorResponse.Unknownstatistic;
        /// <summary>
        /// An entry or exit date that is not the start day or the day after.
        /// </summary>
        public const int Illegaldates = TAEventsEditorResponse.WrongEntryDate;
        /// <summary>
        /// The change for several users waits for the client's confirmation (message "confirm").
        /// </summary>
        public const int Warning = TAEventsEditorResponse.WrongEntryDate;
        public const int USER_WITHOUT_TIMETABLE = TAEventsEditorResponse.UserWithoutTimetable;
        public const int UnknownHardwareEvent = TAEventsEditorResponse.UnknownHardwareEvent;
        public const int TA_DATE_LOCKED = TAEventsEditorResponse.MonthAlreadyLocked;
        public const int ExitBeforeEntry = TAEventsEditorResponse.ExitBeforeEntry;
        public const int VALIDATION = TAEventsEditorResponse.UnknownEntryPassage;
        public const int UnknownExitPassage = TAEventsEditorResponse.UnknownExitPassage;
        /// <summary>
        /// The user's group has no default timetable for an interval with no location.
        /// </summary>
        public const int MissingDefaultTimetable = TAEventsEditorResponse.TimetableNotFound;
        public const int STATISTIC_CANNOT_BE_LOGGED_IN_PERIOD = TAEventsEditorResponse.DateForStatisticOutOfRange;
        public const int ERROR_NO_INDIVIDUAL_SHIFT = TAEventsEditorResponse.UserWithoutShift;
        public const int MissingMandatoryChangeReason = TAEventsEditorResponse.MissingMandatoryChangeReason;
    }
}

/*
 * Gives older status and licence names the values of TAEventsEditorResponse codes and of the
 * application and addon numbers, as constants and enums, so code written against either set of
 * names compares equal. Several names carry one code: AnswerStatusses.Failed,
 * SoapStatus.UnknownUser, ResponseStatusType.Err and ResultStatus.UnknownUser all hold
 * EditorResponse.UnknownUser.
 */
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using EditorResponse = Fentevo.Rest.Services.TA.TAEventsEditor.TAEventsEditorResponse;

namespace Fentevo.Models
{
    // Status codes and licence numbers of the T&A events editor: the status codes are the ones
    // TAEventsEditorResponse defines for each case.

    public static class AnswerStatusses
    {
        /// <summary>
        /// Failed holds the unknown-user code, so a caller testing for Failed also matches an
        /// unknown user.
        /// </summary>
        public const int Failed = EditorResponse.UnknownUser;
        public const int UserWithoutTA = EditorResponse.UserWithoutTimeAttendance;
    }

    public static class FentevoService
    {
        public static class SoapStatus
        {
            public const int UnknownUser = EditorResponse.UnknownUser;
            public const int TANoInterval = EditorResponse.IntervalNotFound;
            public const int UnknownStatistics = EditorResponse.Unknownstatistic;
            /// <summary>
            /// This Failed holds the wrong-entry-date code, a different response member from the
            /// one behind AnswerStatusses.Failed.
            /// </summary>
            public const int Failed = EditorResponse.WrongEntryDate;
            public const int UserHasNoTimetable = EditorResponse.UserWithoutTimetable;
            public const int EditingAlreadyLocked = EditorResponse.MonthAlreadyLocked;
            public const int ExitBeforeEntry = EditorResponse.ExitBeforeEntry;
            public const int UnknownEntryPlace = EditorResponse.UnknownEntryPassage;
            public const int UnknownExitPlace = EditorResponse.UnknownExitPassage;
            public const int InvalidKey = EditorResponse.UnknownButton;
            public const int PlaceDoesNotHaveAssignedTimetable = EditorResponse.TimetableNotFound;
            public const int FailedStatisticCannotBeLogInThisPeriod = EditorResponse.DateForStatisticOutOfRange;
            public const int TimetableOperationRequiresShiftScheduleForEMP = EditorResponse.UserWithoutShift;
            /// <summary>
            /// InvalidObject and ResultStatus.InvalidRequestData both hold the
            /// missing-change-reason code.
            /// </summary>
            public const int InvalidObject = EditorResponse.MissingMandatoryChangeReason;
        }
    }

    /// <summary>
    /// Enum members need compile-time constants, so each response member used here must be an
    /// integral constant, and a changed code reaches these values only when this is compiled again.
    /// </summary>
    public enum ResponseStatusType
    {
        Err = EditorResponse.UnknownUser,
        TA_EditingAlreadyLocked = EditorResponse.MonthAlreadyLocked,
    }

    public enum ResultStatus
    {
        /// <summary>
        /// The only value here not taken from the editor response: the invalid-session status of
        /// the shared service response.
        /// </summary>
        UnauthorizedSession = ServiceResponseBase.StatusInvalidSession,
        UnknownUser = EditorResponse.UnknownUser,
        UnauthorizedLicense = EditorResponse.InvalidLicense,
        UnauthorizedAccess = EditorResponse.UserDoNotHaveRight,
        GeneralIUDError = EditorResponse.UnknownHardwareEvent,
        MonthAlreadyLocked = EditorResponse.MonthAlreadyLocked,
        UnknownCommand = EditorResponse.UnknownCommand,
        UnknownPresenceAnnounce = EditorResponse.UnknownPresenceAnnounce,
        InvalidRequestData = EditorResponse.MissingMandatoryChangeReason,
        IllegalState = EditorResponse.SettingTurnedOff,
    }

    /// <summary>
    /// Application number (the addons) and addon numbers of the T&amp;A modules the editor shows.
    /// </summary>
    public enum LicenseSection
    {
        /// <summary>
        /// Holds the same application number as LicenseGroups.TimeAttendance, once as an enum and
        /// once as an int.
        /// </summary>
        TimeAttendance = FentevoApplicationNumber.CodeksAddons,
    }

    public enum LicenseTypesTA
    {
        /// <summary>
        /// The leave-announcement module is checked against the user-statistics addon.
        /// </summary>
        LeaveAnnouncementsModule = FentevoAddonsNumber.CodeksAddonTAUserStats,
        TaUserPermitsExceptionsModule = FentevoAddonsNumber.CodeksAddonPermits,
        TimeAttendanceIntervalsModule = FentevoAddonsNumber.CodeksAddonShifts,
        ElectronicSickLeave = FentevoAddonsNumber.CodeksAddonEBOLImport,
        OvertimeAnnouncementModule = FentevoAddonsNumber.CodeksAddonOvertimeAnnounces,
    }

    public static class LicenseGroups
    {
        public const int TimeAttendance = FentevoApplicationNumber.CodeksAddons;
    }

    public static class LicenseModules
    {
        /// <summary>
        /// Same addon number as LicenseTypesTA.TimeAttendanceIntervalsModule.
        /// </summary>
        public const int TA_Shifts = FentevoAddonsNumber.CodeksAddonShifts;
    }
}

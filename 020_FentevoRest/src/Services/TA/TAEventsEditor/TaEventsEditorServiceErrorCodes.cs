using Fentevo.Rest.Shared.Responses;
using EditorResponse = Fentevo.Rest.Services.TA.TAEventsEditor.TAEventsEditorResponse;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    // Status codes of the T&A events editor (TAEventsEditorService.7.cs). The status codes are the ones
    // TAEventsEditorResponse defines for each case.

    internal static class TaEventsEditorServiceErrorCodes
    {
        public const int DayNotEmpty = EditorResponse.DeleteIntervals;
        public const int UpdateIntervalsNotFound = EditorResponse.IntervalNotFound;
        public const int ClearStatistic = EditorResponse.Unknownstatistic;
        public const int UpdateIndateOutOfRange = EditorResponse.DateOutOfRange;
        public const int EditMonthLocked = EditorResponse.MonthAlreadyLocked;
        public const int StatisticDateOutOfRange = EditorResponse.DateForStatisticOutOfRange;
        public const int UserDocumentStatMissmatch = EditorResponse.StatisticNotForUserDocument;
        public const int UnknownUserDocument = EditorResponse.UnknownUserDocument;
        public const int UsedUserDocumentOutOfRange = EditorResponse.DateForUserDocumentOutOfRange;
        public const int UpdateMandatoryReason = EditorResponse.MissingMandatoryChangeReason;
    }

    /// <summary>
    /// Message keywords the client translates.
    /// </summary>
    internal static class TaErrorMessageCodes
    {
        public const string MissingMandatoryChangeReason = "ta_missing_mandatory_change_reason";
    }

    internal static class ServiceErrorCodes
    {
        public const int UnknownUserId = EditorResponse.UnknownUser;
    }

    internal enum ResponseStatusType
    {
        Err = EditorResponse.UnknownUser,
        TA_EditingAlreadyLocked = EditorResponse.MonthAlreadyLocked,
    }
}

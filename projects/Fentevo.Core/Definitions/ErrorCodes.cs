using EditorResponse = Fentevo.Rest.Services.TA.TAEventsEditor.TAEventsEditorResponse;

namespace Fentevo.Definitions
{
    /// <summary>
    /// Status codes of the TA events editor services: the ones TAEventsEditorResponse defines for
    /// each case.
    /// </summary>
    public static class TaEventsEditorServiceErrorCodes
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
    /// Status codes shared by the services.
    /// </summary>
    public static class ServiceErrorCodes
    {
        public const int UnknownUserId = EditorResponse.UnknownUser;
    }

    /// <summary>
    /// Translation keywords of the TA error messages.
    /// </summary>
    public static class TaErrorMessageCodes
    {
        public const string MissingMandatoryChangeReason = "ta_missing_mandatory_change_reason";
    }

    /// <summary>
    /// An interval as the SmartHub app sends it for editing.
    /// </summary>
    public class EditIntervalRequest
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int IntervalTypeId { get; set; }
        public int Action { get; set; }
        public int StartMin { get; set; }
        public int StopMin { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
        public bool Holiday { get; set; }
    }
}

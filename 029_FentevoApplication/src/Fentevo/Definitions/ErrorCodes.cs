namespace Fentevo.Definitions
{
    /// <summary>
    /// Status codes of the TA events editor services.
    /// </summary>
    public static class TaEventsEditorServiceErrorCodes
    {
        public const int EditMonthLocked = -10;
        public const int ClearStatistic = -11;
        public const int DayNotEmpty = -12;
        public const int StatisticDateOutOfRange = -13;
        public const int UnknownUserDocument = -14;
        public const int UpdateIndateOutOfRange = -15;
        public const int UpdateIntervalsNotFound = -16;
        public const int UpdateMandatoryReason = -17;
        public const int UsedUserDocumentOutOfRange = -18;
        public const int UserDocumentStatMissmatch = -19;
    }

    /// <summary>
    /// Status codes shared by the services.
    /// </summary>
    public static class ServiceErrorCodes
    {
        public const int UnknownUserId = -20;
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

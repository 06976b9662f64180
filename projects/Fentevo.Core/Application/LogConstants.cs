using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application
{
    /// <summary>
    /// Log codes of the time and attendance processor.
    /// </summary>
    public static class MessagesConstants
    {
        public const Message TA_LOG_NOT_TA_USER = Message.TAInfo;
        public const Message TA_LOG_NOT_ENOUGH_INFO = Message.TAWarn;
        public const Message TA_LOG_MISSING_DATA = Message.TAWarn;
        public const Message TA_LOG_EVENT_OR_USERSTATUS_ERROR = Message.TAError;
    }

    /// <summary>
    /// Log codes of the services' entry, exit and failures.
    /// </summary>
    public static class TraceMessageConstants
    {
        public const Message InOutService = Message.Trace;
        public const Message Trace = Message.Trace;
        public const Message TraceException = Message.Error;
    }

    /// <summary>
    /// The texts logged on entering and leaving a method.
    /// </summary>
    public static class LibResourceString
    {
        public const string IN = "IN";
        public const string OUT = "OUT";
    }

    /// <summary>
    /// Debug depth of a log entry.
    /// </summary>
    public enum LogType
    {
        Error = LogLevels.Error,
    }
}

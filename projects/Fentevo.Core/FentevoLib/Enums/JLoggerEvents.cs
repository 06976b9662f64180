namespace Fentevo.FentevoLib.Enums
{
    /// <summary>
    /// What a V9 controller log line is about.
    /// </summary>
    public enum JLoggerEvents
    {
        SET_DATA_START,
        SET_DATA_STATUS,
        SET_DATA_PREPARATION_STATUS,
    }

    /// <summary>
    /// How detailed a V9 controller log line is; the value is the log's debug level.
    /// </summary>
    public enum JLoggingLevels
    {
        ERROR_AND_WARNING = 1,
        DETAILED_ERRORS = 2,
    }
}

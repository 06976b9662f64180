/*
 * Ranks severity from FATAL at 1 to DEBUG at 6; the later names are aliases of those values.
 */
namespace Fentevo.FentevoLib.Logger;

public enum LogLevels
{
    DEBUG = 6,
    TRACE = 5,
    INFO = 4,
    WARNING = 3,
    ERROR = 2,
    FATAL = 1,
    Communication = TRACE,
    Error = ERROR,
    Fatal = FATAL,
    Info = INFO,
    Warning = WARNING,
}

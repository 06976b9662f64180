using System;

namespace Fentevo.FentevoLib.Logger;

/// <summary>
/// Overloads differ only in how much context (function name, exception, debug level) goes with the
/// message.
/// </summary>
public interface IMessageLog
{
    // keyword and parameters may be left out: some callers log the message code alone
    void LogMessage(Message messageType, string? messageKeyword = null, string? parameters = null);

    void LogMessage(Message messageType, string? messageKeyword, string? parameters, string? function);

    void LogMessage(
        Message messageType,
        string? messageKeyword,
        string? parameters,
        string? function,
        Exception? ex,
        int msgDebugLevel = -1);

    void LogMessage(Message messageType, string? messageKeyword, Exception ex);

    // the function's name, without parameters, then the exception and the debug level
    void LogMessage(Message messageType, string? messageKeyword, string? function, Exception? ex, int msgDebugLevel);

    int GetXMLLogLevel();
}

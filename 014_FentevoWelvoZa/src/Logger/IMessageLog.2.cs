using System;

namespace Fentevo.FentevoLib.Logger;

/// <summary>
/// Overloads differ only in how much context (function name, exception, debug level) goes with the
/// message.
/// </summary>
public interface IMessageLog
{
    // parameters may be left out: the database helpers log a message with its text alone
    void LogMessage(Message messageType, string? messageKeyword, string? parameters = null);

    void LogMessage(Message messageType, string? messageKeyword, string? parameters, string? function);

    void LogMessage(
        Message messageType,
        string? messageKeyword,
        string? parameters,
        string? function,
        Exception? ex,
        int msgDebugLevel = -1);

    void LogMessage(Message messageType, string? messageKeyword, Exception ex);

    int GetXMLLogLevel();
}

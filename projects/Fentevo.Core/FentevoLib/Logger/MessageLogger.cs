using System;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Core;

namespace Fentevo.FentevoLib.Logger;

/// <summary>
/// IMessageLog over log4net. The log4net level of an entry comes from its Message value: value % 1000
/// is a LogLevels value (1 FATAL ... 6 DEBUG).
/// </summary>
public class MessageLogger : IMessageLog
{
    readonly ILog log;
    readonly string userName;

    public MessageLogger(Type loggerType) : this(loggerType, "")
    {
    }

    public MessageLogger(Type loggerType, string userName)
    {
        log = LogManager.GetLogger(typeof(MessageLogger).Assembly, loggerType ?? typeof(MessageLogger));
        this.userName = userName ?? "";
    }

    /// <summary>
    /// Configures log4net from the given XML file; a missing file leaves logging unconfigured.
    /// </summary>
    public static void LoadConfig(string configFile)
    {
        var repository = LogManager.GetRepository(typeof(MessageLogger).Assembly);
        if (File.Exists(configFile))
            XmlConfigurator.Configure(repository, new FileInfo(configFile));
    }

    public void LogMessage(Message messageType, string? messageKeyword = null, string? parameters = null)
    {
        LogMessage(messageType, messageKeyword, parameters, null, null);
    }

    public void LogMessage(Message messageType, string? messageKeyword, string? parameters, string? function)
    {
        LogMessage(messageType, messageKeyword, parameters, function, null);
    }

    public void LogMessage(Message messageType, string? messageKeyword, Exception ex)
    {
        LogMessage(messageType, messageKeyword, null, null, ex);
    }

    public void LogMessage(Message messageType, string? messageKeyword, string? function, Exception? ex, int msgDebugLevel)
    {
        LogMessage(messageType, messageKeyword, null, function, ex, msgDebugLevel);
    }

    public void LogMessage(Message messageType, string? messageKeyword, string? parameters, string? function, Exception? ex, int msgDebugLevel = -1)
    {
        var level = (LogLevels)((int)messageType % 1000);
        // A message with its own debug level is written only when the configured level reaches it.
        if (msgDebugLevel > 0 && msgDebugLevel > GetXMLLogLevel())
            return;
        string text = messageType + (string.IsNullOrEmpty(function) ? "" : " [" + function + "]")
            + (string.IsNullOrEmpty(userName) ? "" : " (" + userName + ")")
            + ": " + messageKeyword + (string.IsNullOrEmpty(parameters) ? "" : " " + parameters);
        switch (level)
        {
            case LogLevels.FATAL: log.Fatal(text, ex); break;
            case LogLevels.ERROR: log.Error(text, ex); break;
            case LogLevels.WARNING: log.Warn(text, ex); break;
            case LogLevels.INFO: log.Info(text, ex); break;
            default: log.Debug(text, ex); break;
        }
    }

    /// <summary>
    /// The configured log4net level as a LogLevels value; levels below DEBUG (log4net's FINE and lower)
    /// count as 10, the most verbose debug level.
    /// </summary>
    public int GetXMLLogLevel()
    {
        var effective = ((log4net.Repository.Hierarchy.Logger)log.Logger).EffectiveLevel ?? Level.Debug;
        if (effective <= Level.Fine) return 10;
        if (effective <= Level.Debug) return (int)LogLevels.DEBUG;
        if (effective <= Level.Info) return (int)LogLevels.INFO;
        if (effective <= Level.Warn) return (int)LogLevels.WARNING;
        if (effective <= Level.Error) return (int)LogLevels.ERROR;
        return (int)LogLevels.FATAL;
    }
}

/*
 * Tests two static services, each set up from a file the test writes into a fresh temp folder. The
 * logging test configures log4net to write INFO and above to a file with a level-and-message
 * layout, logs three messages and reads the file back. The translation test loads a translations
 * XML with one keyword, then checks a direct translation, a fallback to another language and a
 * default text.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Xunit;

namespace Backend.Tests.Foundation;

public class LoggingAndTranslationTests
{
    [Fact]
    public void MessageLogFactoryLoggerWritesAtTheMessagesLevel()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var logFile = Path.Combine(dir, "test.log");
        var config = Path.Combine(dir, "logging.config");
        File.WriteAllText(config, $"""
            <log4net>
              <appender name="f" type="log4net.Appender.FileAppender">
                <file value="{logFile}" />
                <lockingModel type="log4net.Appender.FileAppender+MinimalLock" />
                <layout type="log4net.Layout.PatternLayout"><conversionPattern value="%level %message%newline" /></layout>
              </appender>
              <root><level value="INFO" /><appender-ref ref="f" /></root>
            </log4net>
            """);
        // LoadConfig is process-wide, so loggers of other tests write to this file as well.
        MessageLogger.LoadConfig(config);

        var log = MessageLogFactory.GetMessageLogger();
        log.LogMessage(Message.ServerError, "disk full", "C:", "Save");
        // Debug is below the configured INFO root level, so this line is left out.
        log.LogMessage(Message.ServerDebug, "below the configured level", "");
        log.LogMessage(Message.ServerInfo, "detail at debug level 10", "", "Save", null, 10);

        // other tests log through the same root logger meanwhile
        var text = File.ReadAllText(logFile);
        // Other tests' lines may be mixed in, so the test looks for one matching line rather than
        // the exact file text.
        Assert.Contains(File.ReadAllLines(logFile), l => l.StartsWith("ERROR ") && l.Contains("[Save]: disk full C:"));
        Assert.DoesNotContain("below the configured level", text);
        Assert.DoesNotContain("detail at debug level 10", text);
        // GetXMLLogLevel reports the level configured on the root logger.
        Assert.Equal((int)LogLevels.INFO, log.GetXMLLogLevel());
    }

    [Fact]
    public void TranslationManagerTranslatesAKeywordAndFallsBack()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "jantartranslations.xml");
        File.WriteAllText(file, """
            <localization><translations>
              <keyword name="mm_login_failed"><text id="en">Login%20failed</text><text id="sl">Prijava ni uspela</text></keyword>
            </translations></localization>
            """);
        TranslationManager.Init(file);

        Assert.Equal("Prijava ni uspela", TranslationManager.Translate("mm_login_failed", "sl"));
        // There is no German text, so the English one is returned with %20 decoded to a space.
        Assert.Equal("Login failed", TranslationManager.Translate("mm_login_failed", "", "de"));
        // An unknown keyword returns the given default text.
        Assert.Equal("Unknown", TranslationManager.Translate("mm_unknown", "Unknown", "sl"));
    }
}

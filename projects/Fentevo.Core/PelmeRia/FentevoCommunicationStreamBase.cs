/*
 * Base for communication streams that reads the timeout, delay and log level from settings,
 * falling back to defaults for bad values, and filters log messages against that level.
 */
using Fentevo.FentevoLib.Logger;

namespace PelmeRia;

/// <summary>
/// Abstraktní třída pro různé komunikační proudy – např. Socket nebo COM port
/// </summary>
public abstract class FentevoCommunicationStreamBase
{
    private	static	readonly	IMessageLog	Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationStreamBase),"");

    protected	readonly	int	Timeout;
    protected	double	TimeoutMultiplier;
    protected	readonly	int	Delay;
    protected	int								DataBits = 8;
    protected	readonly	LogLevels	LogLevel = LogLevels.Communication;

    public FentevoCommunicationStreamBase(FentevoData settings, int defaultTimeout, int defaultDelay)
    {
        // The default is used when the key is missing, is not an integer or is not positive; for
        // example "0" or "-5" gives defaultTimeout.
        if (!settings.TryGetValue("ComCommunicationTimeout", out string? tmp) || !int.TryParse(tmp, out Timeout) || Timeout <= 0)
        {
            Timeout = defaultTimeout;
        }

        // Unlike the timeout, a delay of 0 is accepted; only negative or unparsable values fall
        // back.
        if (!settings.TryGetValue("ComDelay", out tmp) || !int.TryParse(tmp, out Delay) || Delay < 0)
        {
            Delay = defaultDelay;
        }

        // Enum.TryParse also accepts numeric strings that match no member, so IsDefined rejects
        // them; for example "999" leaves the level at Communication.
        if (settings.TryGetValue("LogLevel", out tmp) && Enum.TryParse(tmp, out LogLevels logLevel) && Enum.IsDefined(typeof(LogLevels), logLevel))
        {
            LogLevel = logLevel;
        }
    }


    // Zalogování zprávy
    private protected void Log(Message messageType, string messageKeyword, string? parameters = null, string? function = null, Exception? ex = null, int msgDebugLevel = -1)
    {
        // Only the message type value modulo 1000 is compared; for example a type with value 2003
        // counts as 3 and is logged when LogLevel is 3 or higher.
        if (((int)messageType % 1000) <= (int)LogLevel)
        {
            Logger.LogMessage(messageType, messageKeyword, parameters, function, ex, msgDebugLevel);
        }
	}
}

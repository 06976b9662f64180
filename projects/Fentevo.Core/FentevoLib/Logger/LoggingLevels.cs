namespace Fentevo.FentevoLib.Logger;

/// <summary>
/// Levels of Serilog messages as integers; they follow LogLevels, so a higher number is more verbose.
/// </summary>
public static class LoggingLevels
{
    public const int Info = (int)LogLevels.INFO;
    public const int Debug = (int)LogLevels.DEBUG;
}

namespace Fentevo.Listeners
{
    /// <summary>
    /// The named pipe the Codeks service listens on for commands from the service manager: a line
    /// "!CmdStart!" followed by the command number (192 + code enables the local admin login).
    /// </summary>
    public static class NamedPipesListener
    {
        public const string _pipeName = "CodeksServicePipe";
    }
}

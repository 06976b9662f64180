namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// Represents the trace actions
    /// </summary>
    public enum TraceAction
    {
        /// <summary>
        /// Numbering starts at one, so a default of zero matches no defined action.
        /// </summary>
        Read = 1,
        Write = 2,
        Execute = 3,
        Create = 4,
        Delete = 5,
        Login = 6,
        LoginFailed = 7,
        Logout = 8,
        DetailedTrace = 9,

    }
}

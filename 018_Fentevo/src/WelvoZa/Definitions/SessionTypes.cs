namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// Represents the session types
    /// </summary>
    public enum SessionTypes
    {
        /// <summary>
        /// None is minus one so that zero stays AdminSession, which is also the default value of
        /// the type.
        /// </summary>
        None = -1,
        AdminSession = 0,
        UserSession = 1,
    }
}

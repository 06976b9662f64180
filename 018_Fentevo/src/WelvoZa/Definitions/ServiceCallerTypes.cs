namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>Service caller types</summary>
    public enum ServiceCallerTypes : int
    {
        /// <summary>Undefined</summary>
        Undefined = -1,

        /// <summary>Admin</summary>
        Admin = 0,

        /// <summary>User</summary>
        User = 1,

        /// <summary>System</summary>
        System = 2,
    }

}

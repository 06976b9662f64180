/*
 * Identifies who called a service. Several spellings share one value, so each of them parses to
 * the same caller.
 */
namespace Fentevo.FentevoLib.Definitions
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
        /// <summary>
        /// These aliases equal Admin (0) or User (1), so comparisons treat them exactly as those
        /// callers.
        /// </summary>
        ADMIN = Admin,
        administrator = Admin,
        Administrator = administrator,
        API = 4,
        CloudClientLibrary = 5,
        MQTT = 6,
        Operator = Admin,
        SCT_PP = 8,
        USER = User,
        user = User,
        Web = User,
    }

}

using Fentevo.Domain;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Helpers the reports share.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The event's user as "Lastname Firstname"; with no last name, the first name alone.
        /// </summary>
        public static string FormatEventUsername(HardwareEvent he)
        {
            return (string.IsNullOrEmpty(he.UserLastname) ? "" : he.UserLastname + " ") + he.Username;
        }
    }
}

using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services
{
    /// <summary>
    /// Numbers the login and settings services use (LoginService imports this class statically).
    /// </summary>
    public static class CommonRestApi
    {
        /// <summary>
        /// Application numbers of the licences (CodeksConfigManager.haveLicense) that the menus and settings are
        /// built from: the products, the add-on modules and the apps.
        /// </summary>
        public static class AddoneIds
        {
            public const int KitAccessId = FentevoApplicationNumber.CodeksAC;
            public const int KitTimeAttendanceId = FentevoApplicationNumber.CodeksTA;
            public const int KitId = FentevoApplicationNumber.CodeksTAKit;
            public const int KitApartmentId = FentevoApplicationNumber.CodeksApartmentKit;
            /// <summary>
            /// The third licence the kit settings are shown for, as the settings service checks it.
            /// </summary>
            public const int KitHotelId = FentevoApplicationNumber.CodeksAC;
            public const int ModuleId = FentevoApplicationNumber.CodeksAddons;
            public const int AppId = FentevoApplicationNumber.CodeksApps;
        }

        /// <summary>
        /// Status of a settings request from an administrator who lacks the right.
        /// </summary>
        public enum CommonServiceMessages
        {
            InsufficientRightAdminId = -2,
        }
    }
}

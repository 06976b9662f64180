using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Controllers
{
    /// <summary>
    /// Application numbers of the licences the login menus are built from (the first argument of
    /// CodeksConfigManager.haveLicense).
    /// </summary>
    public static class LicenseFeatures
    {
        public const int HAS_FENTEVO_AC = FentevoApplicationNumber.CodeksAC;
        public const int HAS_FENTEVO_TA = FentevoApplicationNumber.CodeksTA;
        /// <summary>
        /// The product whose admin login page is takit/adminuserslogin.html.
        /// </summary>
        public const int HAS_FENTEVO_HOTEL = FentevoApplicationNumber.CodeksTAKit;
        public const int HAS_FENTEVO_ADDON = FentevoApplicationNumber.CodeksAddons;
        public const int HAS_FENTEVO_APP = FentevoApplicationNumber.CodeksApps;
    }
}

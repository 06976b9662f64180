using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// Application numbers of the licences the front desk checks: the addons (front desk) and the
    /// apps (lunch).
    /// </summary>
    public static class LicenseProductIndices
    {
        public const int FDesk = FentevoApplicationNumber.CodeksAddons;
        public const int StravovaniDravevan = FentevoApplicationNumber.CodeksApps;
    }

    /// <summary>
    /// Addon number of the front desk licence.
    /// </summary>
    public enum FrontDeskLicenseTypes
    {
        Guest = FentevoAddonsNumber.CodeksAddonFrontDesk,
    }

    /// <summary>
    /// App number of the lunch licence, which adds meal orders to front desk announcements.
    /// </summary>
    public enum LunchesLicenseTypes
    {
        AddonFD = FentevoAppsNumber.CodeksLunch,
    }
}

using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.AddonModules.Reservations
{
    /// <summary>
    /// The licence of the place reservations (CodeksConfigManager.haveLicense(application, addon)).
    /// </summary>
    internal static class HardwareLicences
    {
        public const int BIT_AccessControl = FentevoApplicationNumber.CodeksAddons;
        public const int BIT_TANotServer = FentevoAddonsNumber.CodeksAddonReservations;
    }
}

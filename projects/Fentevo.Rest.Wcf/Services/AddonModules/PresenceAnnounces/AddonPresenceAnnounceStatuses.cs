using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
    /// <summary>
    /// Status codes of the presence announce responses, by the numbers of AddonPresenceAnnounceResponse; the
    /// positive one asks the client to confirm.
    /// </summary>
    internal enum AddonPresenceAnnounceStatuses
    {
        Success = ServiceResponseBase.StatusSuccess,
        ConfirmationNeeded = AddonPresenceAnnounceResponse.StatusConfirmation,
        InvalidSession = ServiceResponseBase.StatusInvalidSession,
        NoLicense = AddonPresenceAnnounceResponse.StatusInvalidModuleLicense,
        InvalidPresenceAnnounceId = AddonPresenceAnnounceResponse.StatusInvalidPresenceAnnounceId,
        InvalidUser = AddonPresenceAnnounceResponse.StatusUserNotExist,
        UserIsNotDepartmentManager = AddonPresenceAnnounceResponse.StatusUserNotManager,
        NoAddresseeSelected = AddonPresenceAnnounceResponse.StatusNoAddresseeSelected,
        UserIsNotThirdAddressee = AddonPresenceAnnounceResponse.StatusUserNotThirdAddressee,
        InvalidStatistic = AddonPresenceAnnounceResponse.StatusInvalidStatistic,
        InvalidDates = AddonPresenceAnnounceResponse.StatusInvalidPresencePeriod,
        /// <summary>
        /// An absence or presence already stands on a day of the announced period.
        /// </summary>
        AbsenceExistsInPeriod = AddonPresenceAnnounceResponse.StatusDailyStatAlreadyPresent,
        InvalidProcessingAction = AddonPresenceAnnounceResponse.StatusInvalidProcessingAction,
        PresenceAnnounceAlreadyProcessed = AddonPresenceAnnounceResponse.StatusAlreadyProcessed,
    }

    /// <summary>
    /// Licences the presence announces check (CodeksConfigManager.haveLicense(application, addon)).
    /// </summary>
    internal enum ProductModules
    {
        TimeAttendance = FentevoApplicationNumber.CodeksAddons,
        Lunch = FentevoApplicationNumber.CodeksApps,
    }

    internal enum ProductModuleSpecificTiers
    {
        AddonPresenceAnnounce = FentevoAddonsNumber.CodeksAddonTAUserStats,
    }

    internal enum ProductModuleLunchSpecificTiers
    {
        FoodOrdering = FentevoAppsNumber.CodeksLunch,
    }
}

using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
    /// <summary>
    /// Status codes of the presence announce responses, numbered as AddonPresenceAnnounceResponse
    /// numbers them; the positive ones ask the client to confirm.
    /// </summary>
    public enum ErrorCode
    {
        ManualChanges = AddonPresenceAnnounceResponse.StatusConfirmation,
        LunchOrderWillBeCanceled = AddonPresenceAnnounceResponse.StatusLunchesInPeriod,
        InvalidSession = ServiceResponseBase.StatusInvalidSession,
        InvalidLicense = AddonPresenceAnnounceResponse.StatusInvalidModuleLicense,
        InvalidPresenceAnnounce = AddonPresenceAnnounceResponse.StatusInvalidPresenceAnnounceId,
        UserNotFound = AddonPresenceAnnounceResponse.StatusUserNotExist,
        NotDepartmentManager = AddonPresenceAnnounceResponse.StatusUserNotManager,
        InvalidOperation = AddonPresenceAnnounceResponse.StatusNoAddresseeSelected,
        InvalidThirdAddressee = AddonPresenceAnnounceResponse.StatusUserNotThirdAddressee,
        InvalidStatistic = AddonPresenceAnnounceResponse.StatusInvalidStatistic,
        InvalidTimePeriod = AddonPresenceAnnounceResponse.StatusInvalidPresencePeriod,
        PresenceAnnounceOverlap = AddonPresenceAnnounceResponse.StatusDailyStatAlreadyPresent,
        InvalidProcessingAction = AddonPresenceAnnounceResponse.StatusInvalidProcessingAction,
        AlreadyProcessed = AddonPresenceAnnounceResponse.StatusAlreadyProcessed,
    }

    /// <summary>
    /// Application numbers of the licences the presence announces check.
    /// </summary>
    public enum SepModuleIds
    {
        TIME_ATTENDANCE = FentevoApplicationNumber.CodeksAddons,
        LUNCH = FentevoApplicationNumber.CodeksApps,
    }

    /// <summary>
    /// Addon number of the presence announce licence (the T&amp;A leave announces addon).
    /// </summary>
    public enum TAAddonIds
    {
        CODEKS_PRESENCE_ANNOUNCES = FentevoAddonsNumber.CodeksAddonTAUserStats,
    }

    /// <summary>
    /// App number of the lunch licence.
    /// </summary>
    public enum LunchAddonIds
    {
        LUNCH_STANDARD_MODULE = FentevoAppsNumber.CodeksLunch,
    }
}

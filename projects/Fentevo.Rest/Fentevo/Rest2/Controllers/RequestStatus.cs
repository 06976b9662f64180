using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Services.AddonModules.Permits;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest2.Controllers
{
    /// <summary>
    /// Status codes of the overtime announce responses, numbered as OvertimeAnnounceResponse
    /// numbers them.
    /// </summary>
    public enum RequestStatus
    {
        StatInvalidSession = ServiceResponseBase.StatusInvalidSession,
        FunctionalityIsNotAllowed = OvertimeAnnounceResponse.StatusUserNotManager,
        StatNoLicense = OvertimeAnnounceResponse.StatusInvalidModuleLicense,
        InvalidSearchParametersQuery = OvertimeAnnounceResponse.StatusInvalidOvertimeAnnounceId,
        RequestAlreadyApproved = OvertimeAnnounceResponse.StatusAlreadyProcessed,
        InvalidAbsenceType = OvertimeAnnounceResponse.StatusInvalidKeyCode,
        InvalidUserId = OvertimeAnnounceResponse.StatusUserNotExist,
        InvalidTimeIntervalError = OvertimeAnnounceResponse.StatusUserPeriodIsLocked,
    }

    /// <summary>
    /// Application number of the overtime announce licence (the addons).
    /// </summary>
    public enum LicencedProducts
    {
        TA = FentevoApplicationNumber.CodeksAddons,
    }

    /// <summary>
    /// Addon number of the overtime announce licence.
    /// </summary>
    public enum TALicenseSubtypes
    {
        Vacation_Request = FentevoAddonsNumber.CodeksAddonOvertimeAnnounces,
    }
}

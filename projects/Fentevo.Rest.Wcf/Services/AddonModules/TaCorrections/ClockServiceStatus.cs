using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    /// <summary>
    /// Status codes of the T&amp;A correction responses: the common ones of ServiceResponseBase and the
    /// correction ones of AddonTaCorrectionsResponse.
    /// </summary>
    internal enum ClockServiceStatus
    {
        INVALID_SESSION = ServiceResponseBase.StatusInvalidSession,
        INVALID_LICENSE = ServiceResponseBase.StatusInvalidLicense,
        INSUFFICIENT_RIGHTS = ServiceResponseBase.InsufficientRights,
        OBJECT_NOT_FOUND = ServiceResponseBase.ObjectNotFound,
        OUT_OF_RANGE = ServiceResponseBase.ArgumentOutOfRange,
        NO_ADDRESSEE_SELECTED = AddonTaCorrectionsResponse.StatusNoAddresseeSelected,
        APPROVE_REQUEST_EXIST = AddonTaCorrectionsResponse.StatusTaCorrectionAlreadyExists,
        EVENTS_ALREADY_USED = AddonTaCorrectionsResponse.StatusTaCorrectionEventsInUse,
    }
}

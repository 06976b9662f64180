using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    /// <summary>
    /// Status codes of the T&amp;A correction responses: the common ones of ServiceResponseBase and
    /// the correction ones of AddonTaCorrectionsResponse.
    /// </summary>
    public enum ServiceResponseCodes
    {
        InvalidSession = ServiceResponseBase.StatusInvalidSession,
        InvalidLicense = ServiceResponseBase.StatusInvalidLicense,
        InsufficientRights = ServiceResponseBase.InsufficientRights,
        ObjectNotFound = ServiceResponseBase.ObjectNotFound,
        InvalidArgument = ServiceResponseBase.ArgumentOutOfRange,
        TaCorrectionRequestAlreadyExits = AddonTaCorrectionsResponse.StatusTaCorrectionAlreadyExists,
        TaCorrectionEventsAreInUse = AddonTaCorrectionsResponse.StatusTaCorrectionEventsInUse,
    }
}

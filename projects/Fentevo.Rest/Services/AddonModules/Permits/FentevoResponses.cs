/*
 * Names the permit status codes. Each member except INVALID_SESSION takes its number from
 * AddonPermitsAnnounceResponse, so a member cast to int equals the code a permit response carries.
 */
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.Permits
{
    /// <summary>
    /// Status codes of the permit responses, numbered as AddonPermitsAnnounceResponse numbers them.
    /// </summary>
    public enum FentevoResponses
    {
        /// <summary>
        /// Uses the session code of ServiceResponseBase, the same number as Status.INVALID_SESSION,
        /// which the base controller writes when a session check fails.
        /// </summary>
        INVALID_SESSION = ServiceResponseBase.StatusInvalidSession,
        USER_NOT_DEPARTMENT_MANAGER = AddonPermitsAnnounceResponse.StatusUserNotManager,
        INVALID_PROCESSING_ACTION = AddonPermitsAnnounceResponse.StatusInvalidProcessingAction,
        NO_LICENSE = AddonPermitsAnnounceResponse.StatusInvalidModuleLicense,
        INVALID_PERMIT_ID = AddonPermitsAnnounceResponse.StatusInvalidPermitId,
        INVALID_PERIOD = AddonPermitsAnnounceResponse.StatusInvalidPermitPeriod,
        PERMIT_REQUEST_ALREADY_PROCESSED_BY_SOMEONE = AddonPermitsAnnounceResponse.StatusAlreadyProcessed,
        INVALID_KEY_CODE = AddonPermitsAnnounceResponse.StatusInvalidKeyCode,
        COULD_NOT_FIND_REQUESTED_USER = AddonPermitsAnnounceResponse.StatusUserNotExist,
        USER_NOT_THIRD_ADDRESSEE = AddonPermitsAnnounceResponse.StatusUserNotThirdAddressee,
        NO_ADDRESSEE_SELECTED = AddonPermitsAnnounceResponse.StatusNoAddresseeSelected,
    }
}

using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// Status codes of the front desk responses: the common ones of ServiceResponseBase and the visitor ones
    /// of AddonFrontDeskAddVisitorResponse.
    /// </summary>
    internal enum StatusCodes
    {
        Success = ServiceResponseBase.StatusSuccess,
        InvalidSession = ServiceResponseBase.StatusInvalidSession,
        NoLicenseForModuleOrSaas = ServiceResponseBase.StatusInvalidLicense,
        WrongRight = ServiceResponseBase.InsufficientRights,
        UserDontHaveRight = ServiceResponseBase.InsufficientRights,
        UnknownUserId = ServiceResponseBase.ObjectNotFound,
        InvalidDate = AddonFrontDeskAddVisitorResponse.StatusWrongTimeIn,
        MissingParameters = AddonFrontDeskAddVisitorResponse.StatusMissingData,
        CardIsInUse = AddonFrontDeskAddVisitorResponse.InvalidCard,
        /// <summary>
        /// The card is no visitor card.
        /// </summary>
        InvalidUserCard = AddonFrontDeskAddVisitorResponse.StatusNotFrontDeskCard,
    }

    /// <summary>
    /// Message keywords the front desk puts into its responses; the client translates them.
    /// </summary>
    internal static class Messages
    {
        public const string CsmYouDoNotHaveLicenseForThisProduct = "csm_you_do_not_have_license_for_this_product";
        public const string CsmIsMissingOrInvalid = "csm_is_missing_or_invalid";
    }
}

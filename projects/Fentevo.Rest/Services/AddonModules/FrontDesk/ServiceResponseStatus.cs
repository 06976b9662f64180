namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// Status codes of the front desk responses; the numbers are the ones the front desk response
    /// classes (AddonFrontDeskAddVisitorResponse, AddonFrontDeskVisitorAnnounceResponses) and
    /// ServiceResponseBase give the same cases.
    /// </summary>
    public enum ServiceResponseStatus
    {
        Success = 0,
        InvalidSession = -1,
        AuthenticationError = -2,
        NoLicense = -3,
        InsufficientRights = -4,
        ObjectNotFound = -5,
        BadData_FailedToFindObjectInDB = -5,
        CancelNotAllowed = -5,
        ArgumentOutOfRange = -6,
        GroupReservationMustHaveReason = -6,
        GroupReservationMustHaveName = -7,
        GroupReservationMustHavePlace = -8,
        InvalidData = -8,
        MissingData = -9,
        BadRequest = -9,
        FrontDeskCardIsAlreadyInUse = -10,
        IncorrectCardGuestRefused = -11,
        UserNotFound = -12,
        UnknownReservationGuest = -14,
        ReservationGuestInvalidStatus = -15,
        CannotAssignReplcementCardToBlockedUser = -16,
        LunchesOrderOnlyOncePerDay = 10,
    }
}

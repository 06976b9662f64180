namespace Fentevo.Rest.Services.AddonModules.eVem
{
    /// <summary>
    /// Status codes of the eBol (eVem) responses: -1 the import failed, -2 an exception (the
    /// changes were rolled back), -3 missing or wrong parameters, -4 no licence, -5 not an admin
    /// or no right, then the document checks.
    /// </summary>
    public enum eServiceResponseStatus
    {
        UnknownError = -1,
        ExceptionOccured = -2,
        MissingParameters = -3,
        NoLicense = -4,
        NotAdmin = -5,
        NotFound = -6,
        XMLExceptionOccured = -7,
        Error = -8,
        IsDuplicated = -9,
        EBolUserNotFound = -10,
        SocialSecNumberAlreadyAssignedToSelf = -11,
        SocialSecNumberAlreadyAssignedToUsed = -12,
        ChiefForManager = -13,
        ClientFileNameNotValid = -14,
    }
}

/*
 * Gives the drive route service short names for its response statuses. Each value is a
 * compile-time constant copied from DriveRoutesServiceResponse, except ObjectNotFound, which comes
 * from ServiceResponseBase.
 */
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.DriveRoutes
{
    /// <summary>
    /// Status codes of the drive route responses, by the numbers of DriveRoutesServiceResponse.
    /// </summary>
    internal static class ServiceResponseCodes
    {
        public const int InvalidLicense = DriveRoutesServiceResponse.InvalidLicense;
        public const int InsufficientRights = DriveRoutesServiceResponse.InsufficientRights;
        public const int ObjectNotFound = ServiceResponseBase.ObjectNotFound;
        public const int InvalidImageFormat = DriveRoutesServiceResponse.StatusInvalidFormat;
        public const int TooShortDriveRoutes = DriveRoutesServiceResponse.DriveRouteTooShort;
        public const int InvalidInputData = DriveRoutesServiceResponse.DriveRouteDataNotValid;
    }
}

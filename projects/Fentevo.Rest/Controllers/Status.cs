using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Controllers
{
    /// <summary>
    /// Status codes the base controller writes into a response when a session, licence or admin
    /// check fails; the numbers are those of ServiceResponseBase.
    /// </summary>
    public static class Status
    {
        public const int INVALID_SESSION = ServiceResponseBase.StatusInvalidSession;
        public const int INVALID_LICENSE = ServiceResponseBase.StatusInvalidLicense;
        public const int NOT_AN_ADMIN_SESSION = ServiceResponseBase.InsufficientRights;
    }
}

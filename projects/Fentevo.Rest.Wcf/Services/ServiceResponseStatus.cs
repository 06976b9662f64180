using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services
{
    /// <summary>
    /// Status codes ServiceBase writes into a response when the session check fails; the numbers are
    /// those of ServiceResponseBase.
    /// </summary>
    public enum ServiceResponseStatus
    {
        InvalidSession = ServiceResponseBase.StatusInvalidSession,
        NotAdmin = ServiceResponseBase.InsufficientRights,
    }
}

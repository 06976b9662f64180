using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Access.Revisions
{
    /// <summary>
    /// The status an access revision check leaves on its response when it passes.
    /// </summary>
    internal static class ResponseStatusCodes
    {
        public const int SUCCESS = ServiceResponseBase.StatusSuccess;
    }
}

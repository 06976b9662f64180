/*
 * Result of a credential check: a success flag, a failure reason that defaults to None, and
 * provider-specific details.
 */
namespace Fentevo.Application.Services.Authentication
{
    internal class AuthenticationResult<TDetails>
    {
        public bool IsAuthenticated { get; init; }
        public AuthenticationFailureReason FailureReason { get; init; } = AuthenticationFailureReason.None;
        public TDetails? ProviderDetails { get; init; }
    }
}

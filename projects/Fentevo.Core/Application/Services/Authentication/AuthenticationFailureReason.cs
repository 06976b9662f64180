/*
 * Lists the reasons an authentication attempt can fail, with None at zero.
 */
namespace Fentevo.Application.Services.Authentication;

public enum AuthenticationFailureReason
{
    None,
    InvalidCredentials,
    UserNotFound,
    AccountDisabled,
    AccountLocked,
    PasswordExpired,
    PasswordChangeRequired,
    AccountExpired,
    LogonNotPermitted,
    ServerUnavailable,
    Unknown,
    /// <summary>
    /// Implicit numbering already gives Unknown the value 10, so the explicit 11 is the next value
    /// in sequence.
    /// </summary>
    AccountRestricted = 11,
}

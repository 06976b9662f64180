/*
 * Contract for checking a username and password, returning a result with a caller-chosen details
 * type.
 */
namespace Fentevo.Application.Services.Authentication;

internal interface IAuthenticationService<TDetails>
{
    AuthenticationResult<TDetails> ValidateCredentials(string username, string password);
}

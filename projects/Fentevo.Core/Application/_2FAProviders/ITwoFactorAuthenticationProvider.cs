/*
 * Contract for a named provider that verifies a code for an id, with an admin flag.
 */
namespace Fentevo.Application._2FAProviders;

public interface ITwoFactorAuthenticationProvider
{
    string Name { get; }

    bool VerifyCode(string id, string code, bool isAdmin);
}

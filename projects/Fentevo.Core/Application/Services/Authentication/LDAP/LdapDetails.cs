/*
 * LDAP-specific result data: result code (0 on success), the extracted sub-code and the server
 * message.
 */
namespace Fentevo.Application.Services.Authentication.LDAP
{
    internal class LdapDetails
    {
        public int LdapResultCode { get; init; }
        public string? AdSubCode { get; init; }
        public string ServerErrorMessage { get; init; }
    }
}

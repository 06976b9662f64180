/*
 * Maps an LdapException to an AuthenticationFailureReason and returns it with the hexadecimal code
 * found after "data " in the server's error message. Only result code 49 looks at that sub-code.
 * Codes 32 and 81 map directly, and everything else maps to Unknown. The extracted sub-code is
 * returned in every case, or null when the message has none.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Text.RegularExpressions;


namespace Fentevo.Application.Services.Authentication.LDAP
{
    internal static class LdapAuthMapper
    {
        public static (AuthenticationFailureReason failure, string? adSubCode) Map(LdapException ex)
        {
            // A null server message is treated as empty, so the match fails and adSubCode is null.
            var match = Regex.Match(ex.ServerErrorMessage ?? string.Empty, @"data\s([0-9a-fA-F]+)");
            // Lowercasing makes "data 52E" yield "52e", which matches the lowercase cases below.
            string? adSubCode = match.Success ? match.Groups[1].Value.ToLower() : null;
            switch(ex.ErrorCode)
            {
                // Invalid credentials + Code Inside Server Error Message
                case 49:
                    // A null sub-code, or one not listed here, maps to Unknown.
                    return adSubCode switch
                    {
                        "525" => (AuthenticationFailureReason.UserNotFound, adSubCode),

                        "52e" => (AuthenticationFailureReason.InvalidCredentials, adSubCode),

                        "530" => (AuthenticationFailureReason.LogonNotPermitted, adSubCode),

                        "531" => (AuthenticationFailureReason.LogonNotPermitted, adSubCode),

                        "532" => (AuthenticationFailureReason.PasswordExpired, adSubCode),

                        "533" => (AuthenticationFailureReason.AccountDisabled, adSubCode),

                        "701" => (AuthenticationFailureReason.AccountExpired, adSubCode),

                        "773" => (AuthenticationFailureReason.PasswordChangeRequired, adSubCode),

                        "775" => (AuthenticationFailureReason.AccountLocked, adSubCode),

                        _ => (AuthenticationFailureReason.Unknown, adSubCode)

                    };
                // NoSuchObject - See: https://ldap.com/ldap-result-code-reference-core/#rc-noSuchObject
                case 32:
                    return (AuthenticationFailureReason.UserNotFound, adSubCode);

                case 81:
                    return (AuthenticationFailureReason.ServerUnavailable, adSubCode);
                // Other Errors - See: https://ldap.com/ldap-result-code-reference-core/#rc-ServerDown
                default:
                    return (AuthenticationFailureReason.Unknown, adSubCode);
            }
        }
    }
}

/*
 * Validates a username and password with one LDAP bind against the configured domain host. It uses
 * LDAPS on port 636, or plain LDAP on port 389 with signing and sealing requested. A successful
 * bind returns an authenticated result with result code 0. An LdapException is mapped by
 * LdapAuthMapper into a failure reason, together with its result code, sub-code and server
 * message. Any other exception returns Unknown with no details. No directory search is performed,
 * and the connection is disposed when the method returns.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;


namespace Fentevo.Application.Services.Authentication.LDAP
{
    internal class LdapAuthenticationService : IAuthenticationService<LdapDetails>
    {
        /// <summary>
        /// The standard LDAP and LDAPS port numbers, chosen by UseSsl.
        /// </summary>
        private enum LdapPort
        {
            LDAP = 389,
            LDAPS = 636
        }
        private readonly string Domain;
        private readonly bool UseSsl;
        public LdapAuthenticationService(string domain, bool useSsl)
        {
            Domain = domain;
            UseSsl = useSsl;
        }

        public AuthenticationResult<LdapDetails> ValidateCredentials(string username, string password)
        {
            try
            {
                using var connection = new LdapConnection(
                    new LdapDirectoryIdentifier(Domain, UseSsl ? (int)LdapPort.LDAPS : (int)LdapPort.LDAP))
                {
                    // AutoBind false means nothing is sent with credentials until the explicit
                    // Bind call below.
                    AuthType = AuthType.Negotiate,
                    AutoBind = false
                };

                // Version 3 is set before binding because session options apply to the bind that
                // follows.
                connection.SessionOptions.ProtocolVersion = 3;
                connection.SessionOptions.SecureSocketLayer = UseSsl;
                // Without SSL, signing and sealing protect the Negotiate exchange over the plain
                // port.
                if (!UseSsl)
                {
                    connection.SessionOptions.Signing = true;
                    connection.SessionOptions.Sealing = true;
                }

                string userPrincipal = username.Contains('@') || username.Contains('\\')
                 ? username : $"{username}@{Domain}";

                // A rejected bind throws LdapException, which the first catch block maps.
                connection.Bind(new NetworkCredential(userPrincipal, password));

                return new AuthenticationResult<LdapDetails>
                {
                    IsAuthenticated = true,
                    FailureReason = AuthenticationFailureReason.None,
                    ProviderDetails = new LdapDetails
                    {
                        LdapResultCode = 0
                    }
                };
            }
            catch (LdapException ldapException)
            {
                var (failure, adCode) = LdapAuthMapper.Map(ldapException);

                return new AuthenticationResult<LdapDetails>
                {
                    IsAuthenticated = false,
                    FailureReason = failure,
                    ProviderDetails = new LdapDetails
                    {
                        LdapResultCode = ldapException.ErrorCode,
                        AdSubCode = adCode,
                        ServerErrorMessage = ldapException.ServerErrorMessage
                    }
                };
            }
            catch (Exception)
            {
                return new AuthenticationResult<LdapDetails>
                {
                    IsAuthenticated = false,
                    FailureReason = AuthenticationFailureReason.Unknown
                };
            }
        }
    }
}

/*
 * Turns an LDAP bind failure into an authentication failure reason plus a diagnostic detail. It
 * pulls the hex code that follows "data " in the server error message. For result code 49 the
 * reason comes from that code, and otherwise from the result code alone. The extracted code, or
 * null, is returned as the detail in every case.
 */
using System.DirectoryServices.Protocols;
using System.Text.RegularExpressions;

namespace Fentevo.Application.Services.Authentication.LDAP
{
	internal static class LdapAuthErrorMapper
	{
		private const int LdapServerDown = 81;
		private const int LdapInvalidCredentials = 49;

		public static (AuthenticationFailureReason Reason, string Detail) Map(LdapException ex)
		{
			// A message containing "data 52E," yields "52e" and maps to InvalidCredentials. A null
			// message is searched as empty, so data is null and code 49 falls to Unknown.
			Match match = Regex.Match(ex.ServerErrorMessage ?? string.Empty, @"data\s([0-9a-fA-F]+)");
			// AD data codes are hex strings (e.g. 775, 52e) — normalise to lowercase so switches work
			string data = match.Success ? match.Groups[1].Value.ToLower() : null;

			if (ex.ErrorCode == LdapInvalidCredentials)
			{
				return data switch
				{
					"525" => (AuthenticationFailureReason.UserNotFound,        data),
					"52e" => (AuthenticationFailureReason.InvalidCredentials,  data),
					"52f" => (AuthenticationFailureReason.AccountRestricted,   data),
					"530" => (AuthenticationFailureReason.LogonNotPermitted,   data),
					"531" => (AuthenticationFailureReason.LogonNotPermitted,   data),
					"532" => (AuthenticationFailureReason.PasswordExpired,     data),
					"533" => (AuthenticationFailureReason.AccountDisabled,     data),
					"701" => (AuthenticationFailureReason.AccountExpired,      data),
					"773" => (AuthenticationFailureReason.PasswordChangeRequired, data),
					"775" => (AuthenticationFailureReason.AccountLocked,       data),
					_     => (AuthenticationFailureReason.Unknown,             data),
				};
			}

			// NoSuchObject and 81 map without the data code; any other result code gives Unknown.
			return ex.ErrorCode switch
			{
				(int)ResultCode.NoSuchObject         => (AuthenticationFailureReason.UserNotFound,      data),
				LdapServerDown                       => (AuthenticationFailureReason.ServerUnavailable, data),
				_                                    => (AuthenticationFailureReason.Unknown,           data),
			};
		}
	}
}

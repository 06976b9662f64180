/*
 * Holds a mail server's connection settings in readonly fields: host, port, the MailKit
 * SecureSocketOptions to use, and optional credentials.
 */
using System;
using MimeKit.Encodings;
using MimeKit;
using MimeKit.IO.Filters;
using MailKit.Security;

namespace Fentevo.Application.Managers
{
	public class MailServerInfo
	{
		public readonly string				Host;
		public readonly int					Port;
		public readonly SecureSocketOptions	Options;
		public readonly string				Username;
		public readonly string				Password;

		/// <summary>
		/// True when either value is non-empty. A password with an empty username still counts as
		/// authentication.
		/// </summary>
		public bool							HasAuthentication				=> !String.IsNullOrEmpty(Username) || !String.IsNullOrEmpty(Password);


		public MailServerInfo(string host, int port, SecureSocketOptions options, string username, string password)
		{
			Host			= host;
			Port			= port;
			Options			= options;
			Username		= username;
			Password		= password;
		}

		public override string ToString()
		{
			// Leaves out the credentials. For example, port 587 with StartTls gives
			// "Host:587,StartTls".
			return Host + ":" + Port + "," + Options;
		}
	}
}

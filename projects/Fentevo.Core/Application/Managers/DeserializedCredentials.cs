/*
 * Pairs a Google OAuth TokenResponse with its ClientSecrets in one plain holder whose two
 * properties are both settable.
 */
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Auth.OAuth2;

namespace Fentevo.Application.Managers
{
	public class DeserializedCredentials
	{
		public TokenResponse TokenResponse { get; set; }
		public ClientSecrets ClientSecrets { get; set; }
	}
}

/*
 * Input for both enrollment steps: the card token, plus base64 RSA-encrypted card data for the
 * second step.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.UserCards
{
	[DataContract]
	public class UserCardsServiceRequest
	{
		public UserCardsServiceRequest()
		{

		}

		[DataMember]
		public string UserCardToken { get; set; }

		[DataMember]
		public string CardEncrypted { get; set; }
	}
}

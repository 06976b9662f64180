/*
 * Status and message for card enrollment, which defaults to status 0 and "Success", with negative
 * failure codes; EncryptionKey carries the base64 public key issued by SetUserMobileCard.
 */
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.UserCards
{
	[DataContract]
	public class UserCardsServiceResponse : ServiceResponseBase
	{
		public const int StatusUserIdNotDefined = -3;
		public const int StatusUserNotFound = -4;
		public const int StatusCannotAddCardToUser = -5;
		public const int StatusCardNotProvided = -6;

		public UserCardsServiceResponse() : base()
		{
			Status = 0;
			Message = "Success";
		}

		[DataMember]
		public string EncryptionKey { get; set; }
	}
}

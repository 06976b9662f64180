/*
 * Data-contract response for user card calls, starting at status 0 with "Success" and able to
 * return an encryption key.
 */
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.UserCards
{
    [DataContract]
    public class UserCardsServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Codes begin at -3; -1 and -2 are not defined here.
        /// </summary>
        public const int StatusUserIdNotDefined = -3;
        public const int StatusUserNotFound = -4;
        public const int StatusCannotAddCardToUser = -5;
        public const int StatusCardNotProvided = -6;

        public UserCardsServiceResponse()
        {
            Status = 0;
            Message = "Success";
        }

        [DataMember]
        public string EncryptionKey { get; set; }
    }
}

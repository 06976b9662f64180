/*
 * Data-contract request carrying a user card token and an encrypted card value as strings.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.UserCards
{
    [DataContract]
    public class UserCardsServiceRequest
    {
        [DataMember]
        public string UserCardToken { get; set; }

        [DataMember]
        public string CardEncrypted { get; set; }
    }
}

/*
 * Response with two user lists that the constructor creates empty. Its own codes -1 and -2 differ
 * from the base meanings of those numbers.
 */
using Fentevo.Domain;
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.Responses
{
    public class UsersServiceMinimalGetResponse : ServiceResponseBase
    {
        public UsersServiceMinimalGetResponse()
        {
            MinimalUsers = new List<MinimalUser>();
            BasicUsers = new List<BasicUserInfo>();
        }

        public const int InvalidLicense = -1;
        public const int UserDoNotHaveRight = -2;

        public List<MinimalUser> MinimalUsers { get; set; }
        public List<BasicUserInfo> BasicUsers { get; set; }

    }
}

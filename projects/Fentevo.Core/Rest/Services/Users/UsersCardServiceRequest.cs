/*
 * Request assigning new cards to users: each UserMainCard pairs a user id with a new card string,
 * both as attributes, inside repeated "usercardlist" elements.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.Users
{
    public class UserMainCard
    {
        [XmlAttributeAttribute("userid")]
        public int UserId { get; set; }

        [XmlAttributeAttribute("newcard")]		
        public string NewCard { get; set; }

        public UserMainCard() { }
    }

    [XmlRootAttribute("UsersCardServiceRequest")]
    public class UsersCardServiceRequest
    {
        [XmlElement("usercardlist")]		
        public List<UserMainCard> UserCardList { get; set; }

        public UsersCardServiceRequest() { }
    }
}

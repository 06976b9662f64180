/*
 * XML request for a user list: the list itself, the changed user ids as repeated "changedusers"
 * elements, and the adduserlistinfo flag. When they are absent, Id stays 0 and Addusers stays
 * false.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.UserList
{
    [XmlRoot("userlist_request")]
    public class UserListServiceRequest
    {
        public UserListServiceRequest()
        {
            Id = 0;
            Addusers = false;
        }

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlElement("userlist")]
        public Fentevo.Domain.UserList UserList { get; set; }

        [XmlElement("changedusers")]
        public List<int> ChangedUsersIds { get; set; }

        [XmlElement("adduserlistinfo")]
        public bool Addusers { get; set; }
    }
}

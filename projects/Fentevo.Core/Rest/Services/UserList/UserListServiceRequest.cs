/*
 * XML request for user list calls: a list id attribute, an optional user list, changed user ids
 * and a flag, with the constructor setting id 0 and the flag false.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.UserList
{
    [XmlRootAttribute("userlist_request")]
    public class UserListServiceRequest
    {
        [XmlAttributeAttribute("id")]
        public int Id { get; set; }

        [XmlElement("userlist")]
        public Domain.UserList UserList { get; set; }

        /// <summary>
        /// Each id is its own "changedusers" element, with no wrapper.
        /// </summary>
        [XmlElement("changedusers")]
        public List<int> ChangedUsersIds { get; set; }

        [XmlElement("adduserlistinfo")]
        public bool Addusers { get; set; }

        public UserListServiceRequest()
        {
            Id = 0;
            Addusers = false;
        }
    }
}

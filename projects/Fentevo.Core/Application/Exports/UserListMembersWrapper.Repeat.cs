/*
 * XML envelope for UserListMember records: a UserListMembers root with one userlistmember element
 * per item and no inner list element. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserListMembers")]
    public class UserListMembersWrapper
    {
        public UserListMembersWrapper()
        {
            listUserListMembers = new List<UserListMember>();
        }

        [XmlElement("userlistmember")]
        public List<UserListMember> listUserListMembers { get; set; }
    }
}

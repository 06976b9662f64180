/*
 * XML envelope for UserList records: a UserLists root with one userlist element per item. The list
 * starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserLists")]
    public class UserListsWrapper
    {
        public UserListsWrapper()
        {
            listUserList = new List<UserList>();
        }

        [XmlElement("userlist")]
        public List<UserList> listUserList { get; set; }
    }
}

/*
 * Wraps UserList items as repeated lowercase userlist elements under a UserLists root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserLists")]
  public class UserListsWrapper
  {
    [XmlElement("userlist")]
    public List<UserList> listUserList { get; set; }

    public UserListsWrapper()
    {
      listUserList = new List<UserList>();
    }
  }
}

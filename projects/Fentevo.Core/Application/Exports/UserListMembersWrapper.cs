/*
 * Wraps UserListMember items as repeated userlistmember elements under a UserListMembers root; the
 * constructor ensures the list is never null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserListMembers")]
  public class UserListMembersWrapper
  {
    [XmlElement("userlistmember")]
    public List<UserListMember> listUserListMembers { get; set; }

    public UserListMembersWrapper()
    {
      listUserListMembers = new List<UserListMember>();
    }
  }
}

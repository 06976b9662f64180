/*
 * Wraps UserAccess items as repeated useraccess elements under a UserAccesses root, starting from
 * an empty list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserAccesses")]
  public class UserAccessesWrapper
  {
    [XmlElement("useraccess")]
    public List<UserAccess> listUserAccesses { get; set; }

    public UserAccessesWrapper()
    {
      listUserAccesses = new List<UserAccess>();
    }
  }
}

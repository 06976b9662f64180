/*
 * Wraps UserAccessGroup items as repeated useraccessgroup elements; the root is the singular
 * UserAccessGroup, and the list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserAccessGroup")]
  public class UserAccessGroupWrapper
  {
    [XmlElement("useraccessgroup")]
    public List<UserAccessGroup> listUserAccessGroups { get; set; }

    public UserAccessGroupWrapper()
    {
      listUserAccessGroups = new List<UserAccessGroup>();
    }
  }
}

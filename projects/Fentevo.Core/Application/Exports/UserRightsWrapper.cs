/*
 * Wraps UserRight items as repeated lowercase userright elements under a UserRights root, starting
 * from an empty list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserRights")]
  public class UserRightsWrapper
  {
    [XmlElement("userright")]
    public List<UserRight> listUserRights { get; set; }

    public UserRightsWrapper()
    {
      listUserRights = new List<UserRight>();
    }
  }
}

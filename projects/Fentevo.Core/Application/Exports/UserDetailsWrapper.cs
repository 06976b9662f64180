using Fentevo.Domain.Shared;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  /// <summary>
  /// UserDetail comes from Fentevo.Domain.Shared; each is written as a UserDetail element.
  /// </summary>
  [XmlRoot("UserDetails")]
  public class UserDetailsWrapper
  {
    [XmlElement("UserDetail")]
    public List<UserDetail> listUserDetails { get; set; }

    public UserDetailsWrapper()
    {
      listUserDetails = new List<UserDetail>();
    }
  }
}

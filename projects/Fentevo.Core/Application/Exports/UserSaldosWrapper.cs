/*
 * Wraps UserSaldo items as repeated lowercase usersaldo elements under a UserSaldos root, starting
 * from an empty list.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserSaldos")]
  public class UserSaldosWrapper
  {
    [XmlElement("usersaldo")]
    public List<UserSaldo> listUserSaldos { get; set; }

    public UserSaldosWrapper()
    {
      listUserSaldos = new List<UserSaldo>();
    }
  }
}

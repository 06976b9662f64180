/*
 * Wraps UserCard items as repeated lowercase usercard elements under a UserCards root, starting
 * from an empty list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserCards")]
  public class UserCardsWrapper
  {
    [XmlElement("usercard")]
    public List<UserCard> listUserCards { get; set; }

    public UserCardsWrapper()
    {
      listUserCards = new List<UserCard>();
    }
  }
}

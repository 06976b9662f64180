/*
 * Wraps User items, each written as a generic item element under a Users root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Users")]
  public class UsersWrapper
  {
    [XmlElement("item")]
    public List<User> listUsers { get; set; }

    public UsersWrapper()
    {
      listUsers = new List<User>();
    }
  }
}

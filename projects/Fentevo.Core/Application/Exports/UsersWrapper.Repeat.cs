/*
 * XML envelope for User records: a Users root with one item element per user. The list starts
 * empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Users")]
    public class UsersWrapper
    {
        public UsersWrapper()
        {
            listUsers = new List<User>();
        }

        [XmlElement("item")]
        public List<User> listUsers { get; set; }
    }
}

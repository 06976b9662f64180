/*
 * XML envelope for UserAccess records: a UserAccesses root with one useraccess element per item
 * directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserAccesses")]
    public class UserAccessesWrapper
    {
        public UserAccessesWrapper()
        {
            listUserAccesses = new List<UserAccess>();
        }

        [XmlElement("useraccess")]
        public List<UserAccess> listUserAccesses { get; set; }
    }
}

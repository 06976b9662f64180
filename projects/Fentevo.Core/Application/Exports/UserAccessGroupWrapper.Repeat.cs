/*
 * XML envelope for UserAccessGroup records. The root keeps the singular name UserAccessGroup and
 * holds one useraccessgroup element per item. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserAccessGroup")]
    public class UserAccessGroupWrapper
    {
        public UserAccessGroupWrapper()
        {
            listUserAccessGroups = new List<UserAccessGroup>();
        }

        [XmlElement("useraccessgroup")]
        public List<UserAccessGroup> listUserAccessGroups { get; set; }
    }
}

/*
 * XML envelope for UserRight records: a UserRights root with one userright element per item. The
 * list starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserRights")]
    public class UserRightsWrapper
    {
        public UserRightsWrapper()
        {
            listUserRights = new List<UserRight>();
        }

        [XmlElement("userright")]
        public List<UserRight> listUserRights { get; set; }
    }
}

/*
 * XML envelope for UserDetail records: a UserDetails root with one UserDetail element per item
 * directly beneath it. The list starts empty.
 */
using Fentevo.Domain.Shared;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserDetails")]
    public class UserDetailsWrapper
    {
        public UserDetailsWrapper()
        {
            listUserDetails = new List<UserDetail>();
        }

        [XmlElement("UserDetail")]
        public List<UserDetail> listUserDetails { get; set; }
    }
}

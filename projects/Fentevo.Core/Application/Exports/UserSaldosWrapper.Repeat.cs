/*
 * XML envelope for UserSaldo records: a UserSaldos root with one usersaldo element per item
 * directly beneath it. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserSaldos")]
    public class UserSaldosWrapper
    {
        public UserSaldosWrapper()
        {
            listUserSaldos = new List<UserSaldo>();
        }

        [XmlElement("usersaldo")]
        public List<UserSaldo> listUserSaldos { get; set; }
    }
}

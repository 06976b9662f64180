/*
 * XML envelope for UserCard records: a UserCards root with one usercard element per item. The list
 * starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserCards")]
    public class UserCardsWrapper
    {
        public UserCardsWrapper()
        {
            listUserCards = new List<UserCard>();
        }

        [XmlElement("usercard")]
        public List<UserCard> listUserCards { get; set; }
    }
}

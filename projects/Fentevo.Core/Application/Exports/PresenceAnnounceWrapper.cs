/*
 * XML envelope for PresenceAnnounce records. The root and each flat repeated child share the name
 * PresenceAnnounces, and the list starts empty rather than null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("PresenceAnnounces")]
    public class PresenceAnnounceWrapper
    {
        public PresenceAnnounceWrapper()
        {
            listPresenceAnnounce = new List<PresenceAnnounce>();
        }

        [XmlElement("PresenceAnnounces")]
        public List<PresenceAnnounce> listPresenceAnnounce { get; set; }
    }
}

/*
 * Holds the GroupCounter list as XML: the root element is GroupCounters, and each list entry
 * becomes a GroupCounter element.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("GroupCounters")]
    public class GroupCountersWrapper
    {
        public GroupCountersWrapper()
        {
            // The list starts empty, so serializing an unfilled wrapper still produces a root
            // element with no children.
            listGroupCounters = new List<GroupCounter>();
        }

        [XmlElement("GroupCounter")]
        public List<GroupCounter> listGroupCounters { get; set; }
    }
}

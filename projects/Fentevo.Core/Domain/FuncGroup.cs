/*
 * Holds a named group of actions. Items appear as repeated "action" XML elements but carry no
 * [Property] mark. Both flags default to 0 in storage.
 */
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("funcgroup")]
    [DBTable]
    public class FuncGroup : FentevoObject
    {
        [Property]
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("action")]
        public List<FuncGroupItem> Items { get; set; }

        [Property(Default = "0")]
        [XmlAttribute("requiredesc")]
        public bool RequireDescription { get; set; }

        [Property(Default = "0")]
        [XmlAttribute("generateeventid")]
        public int GenerateEventId { get; set; }
    }
}

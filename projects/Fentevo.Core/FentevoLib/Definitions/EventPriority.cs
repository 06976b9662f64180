/*
 * Pairs a priority level with a color string, both written as XML attributes of one element.
 */
using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    [XmlRoot]
    public class EventPriority
    {
        public EventPriority()
        {
        }

        [XmlAttribute]
        public PriorityEnum Priority { get; set; }

        [XmlAttribute]
        public string Color { get; set; }
    }
}

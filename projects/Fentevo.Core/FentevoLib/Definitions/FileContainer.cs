/*
 * Carries a file for XML, with its name as an attribute and its text as an element.
 */
using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    [XmlRoot]
    public class FileContainer
    {
        [XmlAttribute]
        public string Name { get; set; }
        
        [XmlElement]
        public string Contents { get; set; }
    }
}

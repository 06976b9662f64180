/*
 * Stores a keyword and value pair. Parent is an integer column that carries
 * XmlIgnoreIgnoreAttribute instead of an XML name.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;


namespace Fentevo.Domain
{
    public class FentevoParameterObject : FentevoObject
    {
        [XmlAttribute("keyword")]
        [Fentevo.DomainMapper.PropertyAttribute]
        public string Keyword { get; set; }
        [XmlAttribute("value")]
        [Fentevo.DomainMapper.PropertyAttribute]
        public string Value { get; set; }
        [XmlIgnoreIgnoreAttribute]
        [Fentevo.DomainMapper.PropertyAttribute]
        public int Parent { get; set; }
    }
}

/*
 * Stores one mobile card string as a database row and an XML element.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [XmlRoot("activatedmobilecard")]
    [DBTableAttribute]
    public class ActivatedMobileCard : FentevoObject
    {
        [XmlAttribute]
        [PropertyAttribute]
        public string MobileCard { get; set; }
    }
}

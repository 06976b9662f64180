/*
 * Maps a SOAP envelope's Header and Body as raw XmlNode values, leaving their contents to be
 * parsed further by whoever reads them.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class SoapEnvelope
    {
        [XmlElement("Header", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public XmlNode Header { get; set; }

        [XmlElement("Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public XmlNode Body { get; set; }
    }
}

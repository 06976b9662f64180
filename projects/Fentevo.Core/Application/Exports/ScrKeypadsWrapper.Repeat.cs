/*
 * XML envelope for ScrKeypad records. The root element is named ScrKeypadsWrapper and holds one
 * flat ScrKeypad child per item. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ScrKeypadsWrapper")]
    public class ScrKeypadsWrapper
    {
        public ScrKeypadsWrapper()
        {
            listScrKeypads = new List<ScrKeypad>();
        }

        [XmlElement("ScrKeypad")]
        public List<ScrKeypad> listScrKeypads { get; set; }
    }
}

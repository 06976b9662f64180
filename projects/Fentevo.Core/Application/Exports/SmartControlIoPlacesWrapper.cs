/*
 * XML envelope for SmartControlIoPlace records: a SmartControlIoPlaces root in which each item is
 * its own listSmartControlIoPlaces element, with no container around them. The list starts empty.
 */
using Fentevo.Domain.Shared;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SmartControlIoPlaces")]
    public class SmartControlIoPlacesWrapper
    {
        public SmartControlIoPlacesWrapper()
        {
            listSmartControlIoPlaces = new List<SmartControlIoPlace>();
        }

        [XmlElement("listSmartControlIoPlaces")]
        public List<SmartControlIoPlace> listSmartControlIoPlaces { get; set; }
    }
}

/*
 * XML envelope for Region records: a Regions root with one region element per item. The list
 * starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Regions")]
    public class RegionsWrapper
    {
        public RegionsWrapper()
        {
            listRegions = new List<Region>();
        }

        [XmlElement("region")]
        public List<Region> listRegions { get; set; }
    }
}

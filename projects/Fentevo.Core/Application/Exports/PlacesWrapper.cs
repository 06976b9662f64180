/*
 * XML envelope for Place records: a Places root holding one item element per Place. The list
 * starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Places")]
    public class PlacesWrapper
    {
        public PlacesWrapper()
        {
            listPlaces = new List<Place>();
        }

        [XmlElement("item")]
        public List<Place> listPlaces { get; set; }
    }
}

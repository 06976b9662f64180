/*
 * XML envelope for PlaceCounter records: a PlaceCounters root with one PlaceCounter child per item
 * and no inner list element. The list starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("PlaceCounters")]
    public class PlaceCountersWrapper
    {
        public PlaceCountersWrapper()
        {
            listPlaceCounters = new List<Fentevo.Domain.PlaceCounter>();
        }

        [XmlElement("PlaceCounter")]
        public List<Fentevo.Domain.PlaceCounter> listPlaceCounters { get; set; }
    }
}

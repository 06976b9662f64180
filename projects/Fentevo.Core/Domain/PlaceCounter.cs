/*
 * Links a place to a counter by their ids together with the operation to apply and a condition
 * formula, all stored; the PlaceCounterConditions list is written to XML but is not marked for
 * storage.
 */
using Fentevo.FentevoLib;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [XmlRoot]
    [DBTable]
    public class PlaceCounter : FentevoObject
    {
        [XmlAttribute]
        [Property()]
        public int PlaceId { get; set; }

        [XmlAttribute]
        [Property()]
        public int CounterId { get; set; }

        [XmlAttribute]
        [Property()]
        public PlaceCounterAction Operation { get; set; }

        [XmlAttribute]
        [Property()]
        public string CounterConditionFormula { get; set; }

        [XmlElement]
        public List<Condition> PlaceCounterConditions { get; set; }



    }
}

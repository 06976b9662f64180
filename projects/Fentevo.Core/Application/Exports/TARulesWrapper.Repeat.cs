/*
 * XML envelope for TARule records: a TARules root with one item element per rule. The list starts
 * empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TARules")]
    public class TARulesWrapper
    {
        public TARulesWrapper()
        {
            listTARules = new List<TARule>();
        }

        [XmlElement("item")]
        public List<TARule> listTARules { get; set; }
    }
}

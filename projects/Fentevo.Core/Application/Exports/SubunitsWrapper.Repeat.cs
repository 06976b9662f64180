/*
 * XML envelope for Subunit records: a Subunits root with one subunit element per item. The list
 * starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Subunits")]
    public class SubunitsWrapper
    {
        public SubunitsWrapper()
        {
            listSubunits = new List<Subunit>();
        }

        [XmlElement("subunit")]
        public List<Subunit> listSubunits { get; set; }
    }
}

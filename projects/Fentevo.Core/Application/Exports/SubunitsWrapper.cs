/*
 * Wraps Subunit items as repeated lowercase subunit elements under a Subunits root, starting
 * empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Subunits")]
  public class SubunitsWrapper
  {
    [XmlElement("subunit")]
    public List<Subunit> listSubunits { get; set; }

    public SubunitsWrapper()
    {
      listSubunits = new List<Subunit>();
    }
  }
}

/*
 * Wraps TARule items, each written as a generic item element under a TARules root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TARules")]
  public class TARulesWrapper
  {
    [XmlElement("item")]
    public List<TARule> listTARules { get; set; }

    public TARulesWrapper()
    {
      listTARules = new List<TARule>();
    }
  }
}

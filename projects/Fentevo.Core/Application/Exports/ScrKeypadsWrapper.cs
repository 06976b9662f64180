/*
 * Wraps ScrKeypad items as repeated ScrKeypad elements; the root element is named
 * ScrKeypadsWrapper, not ScrKeypads.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("ScrKeypadsWrapper")]
  public class ScrKeypadsWrapper
  {
    [XmlElement("ScrKeypad")]
    public List<ScrKeypad> listScrKeypads { get; set; }

    public ScrKeypadsWrapper()
    {
      listScrKeypads = new List<ScrKeypad>();
    }
  }
}

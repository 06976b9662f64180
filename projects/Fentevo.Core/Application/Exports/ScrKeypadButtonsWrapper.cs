/*
 * Wraps ScrKeypadButton items as repeated ScrKeypadButton elements directly under a
 * ScrKeypadButtons root, with no extra list element.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("ScrKeypadButtons")]
  public class ScrKeypadButtonsWrapper
  {
    [XmlElement("ScrKeypadButton")]
    public List<ScrKeypadButton> listScrKeypadButtons { get; set; }

    public ScrKeypadButtonsWrapper()
    {
      listScrKeypadButtons = new List<ScrKeypadButton>();
    }
  }
}

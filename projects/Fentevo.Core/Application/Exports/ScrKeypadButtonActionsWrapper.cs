/*
 * Wraps ScrKeypadButtonAction items as repeated ScrKeypadButtonAction elements under a
 * ScrKeypadButtonActions root; the constructor ensures an empty list, never null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("ScrKeypadButtonActions")]
  public class ScrKeypadButtonActionsWrapper
  {
    [XmlElement("ScrKeypadButtonAction")]
    public List<ScrKeypadButtonAction> listScrKeypadButtonActions { get; set; }

    public ScrKeypadButtonActionsWrapper()
    {
      listScrKeypadButtonActions = new List<ScrKeypadButtonAction>();
    }
  }
}

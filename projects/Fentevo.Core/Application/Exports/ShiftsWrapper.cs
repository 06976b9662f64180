/*
 * Wraps Shift items; each one is written as a plural-named shifts element under a Shifts root.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Shifts")]
  public class ShiftsWrapper
  {
    [XmlElement("shifts")]
    public List<Shift> listShifts { get; set; }

    public ShiftsWrapper()
    {
      listShifts = new List<Shift>();
    }
  }
}

/*
 * Wraps ShiftSchedule items as repeated shiftschedule elements under a ShiftSchedules root; the
 * constructor ensures the list is never null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("ShiftSchedules")]
  public class ShiftSchedulesWrapper
  {
    [XmlElement("shiftschedule")]
    public List<ShiftSchedule> listShiftSchedules { get; set; }

    public ShiftSchedulesWrapper()
    {
      listShiftSchedules = new List<ShiftSchedule>();
    }
  }
}

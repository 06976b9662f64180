/*
 * Wraps ShiftScheduleUser items as repeated shiftscheduleuser elements under a ShiftScheduleUsers
 * root; the constructor ensures the list is never null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("ShiftScheduleUsers")]
  public class ShiftScheduleUsersWrapper
  {
    [XmlElement("shiftscheduleuser")]
    public List<ShiftScheduleUser> listShiftScheduleUsers { get; set; }

    public ShiftScheduleUsersWrapper()
    {
      listShiftScheduleUsers = new List<ShiftScheduleUser>();
    }
  }
}

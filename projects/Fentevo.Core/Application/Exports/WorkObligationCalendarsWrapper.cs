/*
 * Wraps WorkObligationCalendar items, each written under the shorter name WOCalendar inside a
 * WorkObligationCalendars root; the list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorkObligationCalendars")]
  public class WorkObligationCalendarsWrapper
  {
    [XmlElement("WOCalendar")]
    public List<WorkObligationCalendar> listWorkObligationCalendars { get; set; }

    public WorkObligationCalendarsWrapper()
    {
      listWorkObligationCalendars = new List<WorkObligationCalendar>();
    }
  }
}

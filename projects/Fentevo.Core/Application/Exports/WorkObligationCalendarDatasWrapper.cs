/*
 * Wraps WorkObligationCalendarData items, each written under the shorter name WOCalendarData
 * inside a WorkObligationCalendarDatas root; the list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorkObligationCalendarDatas")]
  public class WorkObligationCalendarDatasWrapper
  {
    [XmlElement("WOCalendarData")]
    public List<WorkObligationCalendarData> listWorkObligationCalendarData { get; set; }

    public WorkObligationCalendarDatasWrapper()
    {
      listWorkObligationCalendarData = new List<WorkObligationCalendarData>();
    }
  }
}

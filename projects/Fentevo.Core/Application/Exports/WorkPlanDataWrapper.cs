/*
 * Wraps WorkPlanData items; the root and each child element share the name WorkPlanData, and the
 * list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorkPlanData")]
  public class WorkPlanDataWrapper
  {
    [XmlElement("WorkPlanData")]
    public List<WorkPlanData> listWorkPlanData { get; set; }

    public WorkPlanDataWrapper()
    {
      listWorkPlanData = new List<WorkPlanData>();
    }
  }
}

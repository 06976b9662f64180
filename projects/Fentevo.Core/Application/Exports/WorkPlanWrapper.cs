/*
 * Wraps WorkPlan items as repeated WorkPlan elements under a WorkPlans root, starting empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorkPlans")]
  public class WorkPlanWrapper
  {
    [XmlElement("WorkPlan")]
    public List<WorkPlan> listWorkPlan { get; set; }

    public WorkPlanWrapper()
    {
      listWorkPlan = new List<WorkPlan>();
    }
  }
}

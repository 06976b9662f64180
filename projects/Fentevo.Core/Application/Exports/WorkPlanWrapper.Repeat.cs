/*
 * XML envelope for WorkPlan records: a WorkPlans root with one flat WorkPlan element per item. The
 * list starts empty rather than null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorkPlans")]
    public class WorkPlanWrapper
    {
        public WorkPlanWrapper()
        {
            listWorkPlan = new List<WorkPlan>();
        }

        [XmlElement("WorkPlan")]
        public List<WorkPlan> listWorkPlan { get; set; }
    }
}

/*
 * XML envelope for WorkPlanData records. The root and each flat repeated child are both named
 * WorkPlanData, and the list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorkPlanData")]
    public class WorkPlanDataWrapper
    {
        public WorkPlanDataWrapper()
        {
            listWorkPlanData = new List<WorkPlanData>();
        }

        [XmlElement("WorkPlanData")]
        public List<WorkPlanData> listWorkPlanData { get; set; }
    }
}

/*
 * XML envelope for WorkPlanTemplate records: a WorkPlanTemplates root with one WorkPlanTemplate
 * element per item directly beneath it. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorkPlanTemplates")]
    public class WorkPlanTemplateWrapper
    {
        public WorkPlanTemplateWrapper()
        {
            listWorkPlanTemplate = new List<WorkPlanTemplate>();
        }

        [XmlElement("WorkPlanTemplate")]
        public List<WorkPlanTemplate> listWorkPlanTemplate { get; set; }
    }
}

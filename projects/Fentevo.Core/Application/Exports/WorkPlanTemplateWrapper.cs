/*
 * Wraps WorkPlanTemplate items as repeated WorkPlanTemplate elements under a WorkPlanTemplates
 * root; the list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorkPlanTemplates")]
  public class WorkPlanTemplateWrapper
  {
    [XmlElement("WorkPlanTemplate")]
    public List<WorkPlanTemplate> listWorkPlanTemplate { get; set; }

    public WorkPlanTemplateWrapper()
    {
      listWorkPlanTemplate = new List<WorkPlanTemplate>();
    }
  }
}

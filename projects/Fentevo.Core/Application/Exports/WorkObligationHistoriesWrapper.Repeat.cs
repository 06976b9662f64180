/*
 * XML envelope for WorkObligationHistory records: a WorkObligationHistories root with one
 * shortened WOHistory element per item directly beneath it. The list starts empty, never null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorkObligationHistories")]
    public class WorkObligationHistoriesWrapper
    {
        public WorkObligationHistoriesWrapper()
        {
            listWorkObligationHistories = new List<WorkObligationHistory>();
        }

        [XmlElement("WOHistory")]
        public List<WorkObligationHistory> listWorkObligationHistories { get; set; }
    }
}

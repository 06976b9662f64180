/*
 * Wraps WorkObligationHistory items, each written under the shorter name WOHistory inside a
 * WorkObligationHistories root; the list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorkObligationHistories")]
  public class WorkObligationHistoriesWrapper
  {
    [XmlElement("WOHistory")]
    public List<WorkObligationHistory> listWorkObligationHistories { get; set; }

    public WorkObligationHistoriesWrapper()
    {
      listWorkObligationHistories = new List<WorkObligationHistory>();
    }
  }
}

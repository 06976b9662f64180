/*
 * Wraps Worktime items as repeated lowercase worktime elements under a Worktimes root, starting
 * from an empty list.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Worktimes")]
  public class WorktimesWrapper
  {
    [XmlElement("worktime")]
    public List<Worktime> listWorktimes { get; set; }

    public WorktimesWrapper()
    {
      listWorktimes = new List<Worktime>();
    }
  }
}

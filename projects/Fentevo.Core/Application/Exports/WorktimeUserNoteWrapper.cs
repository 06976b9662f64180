/*
 * Wraps WorktimeUserNote items as repeated WorktimeUserNote elements under a WorktimeUserNotes
 * root; the list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("WorktimeUserNotes")]
  public class WorktimeUserNoteWrapper
  {
    [XmlElement("WorktimeUserNote")]
    public List<WorktimeUserNote> listWorktimeUserNote { get; set; }

    public WorktimeUserNoteWrapper()
    {
      listWorktimeUserNote = new List<WorktimeUserNote>();
    }
  }
}

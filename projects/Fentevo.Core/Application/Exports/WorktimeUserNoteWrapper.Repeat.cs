/*
 * XML envelope for WorktimeUserNote records: a WorktimeUserNotes root with one WorktimeUserNote
 * element per item directly beneath it. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("WorktimeUserNotes")]
    public class WorktimeUserNoteWrapper
    {
        public WorktimeUserNoteWrapper()
        {
            listWorktimeUserNote = new List<WorktimeUserNote>();
        }

        [XmlElement("WorktimeUserNote")]
        public List<WorktimeUserNote> listWorktimeUserNote { get; set; }
    }
}

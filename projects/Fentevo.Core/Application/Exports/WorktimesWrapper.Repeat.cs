/*
 * XML envelope for Worktime records: a Worktimes root with one worktime element per item. The list
 * starts empty rather than null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Worktimes")]
    public class WorktimesWrapper
    {
        public WorktimesWrapper()
        {
            listWorktimes = new List<Worktime>();
        }

        [XmlElement("worktime")]
        public List<Worktime> listWorktimes { get; set; }
    }
}

/*
 * Maps a background task onto an XML task element whose scalar fields are attributes, and nests
 * further task elements so tasks form a tree.
 */
using Fentevo.FentevoLib.Utils;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Models
{
    [XmlRoot("task")]
    public class BackgroundTaskInfo
    {
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("message")]
        public string Message { get; set; }
        [XmlAttribute("status")]
        public TaskProgressStatus Status { get; set; }
        [XmlAttribute("typename")]
        public string TypeName { get; set; }
        [XmlAttribute("progress")]
        public int ProgressValue { get; set; }
        /// <summary>
        /// With no name given, OwnerType and OwnerName serialize as attributes named after the
        /// properties themselves.
        /// </summary>
        [XmlAttribute]
        public string OwnerType { get; set; }
        [XmlAttribute]
        public string OwnerName { get; set; }

        /// <summary>
        /// Each child is another task element of the same shape, so the tree can be of any depth;
        /// the list stays null when no child elements are present and nothing sets it.
        /// </summary>
        [XmlElement("task")]
        public List<BackgroundTaskInfo> ChildTasks { get; set; }
    }
}

/*
 * A schedule entry for a user at a place between StartTime and EndTime, with notes. It is mapped
 * for the DomainMapper with foreign keys to User and Place and named indexes, and XmlSerializer
 * writes every member as an attribute of a WorkSchedule element.
 */
using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;


namespace Fentevo.Domain.TA
{
    [DBTable()]
    [XmlRoot()]
    public class WorkSchedule
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, and this one provides it
        /// explicitly.
        /// </summary>
        public WorkSchedule() { }

        [PrimaryKey()]
        [XmlAttribute()]
        public int Id { get; set; }

        [Property(ForeignKey = typeof(User), Index = "IX_WorkSchedules_UserId")]
        [XmlAttribute()]
        public int UserId { get; set; }

        [Property(ForeignKey = typeof(Place), Index = "IX_WorkSchedules_PlaceId")]
        [XmlAttribute()]
        public int PlaceId { get; set; }

        /// <summary>
        /// PlaceName is XML-only and carries no Property tag.
        /// </summary>
        [XmlAttribute()]
        public string PlaceName { get; set; }

        [Property( Index = "IX_WorkSchedules_StartTime")]
        [XmlAttribute()]
        public DateTime StartTime { get; set; }

        [Property( Index = "IX_WorkSchedules_EndTime")]
        [XmlAttribute()]
        public DateTime EndTime { get; set; }

        [Property()]
        [XmlAttribute()]
        public string Notes { get; set; }
    }
}

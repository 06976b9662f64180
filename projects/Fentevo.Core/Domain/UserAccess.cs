using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// One access entry links a place and timetable to a user; Action and Type are plain ints whose
    /// meaning is set by the access check.
    /// </summary>
    [XmlRoot("useraccess")]
    [DBTable(Table = "UserAccesses")]
    public class UserAccess
    {
        /// <summary>
        /// Parameterless constructor is needed by XmlSerializer.
        /// </summary>
        public UserAccess() { }
        public UserAccess(int id) { Id = id; }

        /// <summary>
        /// Id of the object type Fentevo.Domain.UserAccess
        /// </summary>
        [XmlAttribute("id"), PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Action when checking access
        /// </summary>
        [XmlAttribute("action"),
        Property]
        public int Action { get; set; }
        /// <summary>
        /// Place id, owner of the Fentevo.Domain.UserAccess
        /// </summary>
        [XmlAttribute("placeid"),
         Property(BelongsTo = "Fentevo.Domain.Place")]
        public int Place { get; set; }
        /// <summary>
        /// Timetableid id, owner of the Fentevo.Domain.UserAccess
        /// </summary>
        [XmlAttribute("timetableid"),
         Property(BelongsTo = "Fentevo.Domain.Timetable")]
        public int Timetable { get; set; }
        /// <summary>
        /// Parent is stored as the owning user's id but kept out of the XML, so serialized accesses
        /// carry no owner.
        /// </summary>
        [XmlIgnoreElement]
        /// <summary>
        /// Parent id, owner of the Fentevo.Domain.UserAccess
        /// </summary>
        [Property(BelongsTo = "Fentevo.Domain.User")]
        public int Parent { get; set; }
        /// <summary>
        /// Type of access
        /// </summary>
        [XmlAttribute("type"),
        Property]
        public int Type { get; set; }    
    }
}

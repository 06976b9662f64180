/*
 * Records one access revision, stored in a database table, serialized as an accessrevision XML
 * element and exposed as a data contract. It indexes the group, user, timetable, calendar, region,
 * shift and date, so revisions can be queried along each of these.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [XmlRoot("accessrevision")]
    [DBTableAttribute]
    [DataContract]
    public class AccessRevision
    {
        public AccessRevision() { }
        [PrimaryKey]
        [XmlAttribute]
        [DataMember]
        public int Id { get; set; }
        [PropertyAttribute(Index = "IX_AccessRevisions_GroupId")]
        [XmlAttribute]
        [DataMember]
        public int GroupId { get; set; }
        [PropertyAttribute(Index = "IX_AccessRevisions_UserId")]
        [XmlAttribute]
        [DataMember]
        public int UserId { get; set; }
        [PropertyAttribute(Index = "IX_AccessRevisions_TimetableId")]
        [XmlAttribute]
        [DataMember]
        public int TimetableId { get; set; }
        [PropertyAttribute(Index = "IX_AccessRevisions_CalendarId")]
        [XmlAttribute]
        [DataMember]
        public int CalendarId { get; set; }
        /// <summary>
        /// RevisionDate has no DataMember. Because the class is a DataContract, it is left out of
        /// data-contract output and appears only in XML and in the table.
        /// </summary>
        [XmlAttribute]
        [PropertyAttribute(Index = "IX_AccessRevisions_Date")]
        public System.DateTime RevisionDate { get; set; }
        [PropertyAttribute]
        [XmlAttribute]
        [DataMember]
        public string RevisionMessage { get; set; }

        [PropertyAttribute(Index = "IX_AccessRevisions_RegionId")]
        [XmlAttribute]
        [DataMember]
        public int RegionId { get; set; }

        [PropertyAttribute(Index = "IX_AccessRevisions_ShiftId")]
        [XmlAttribute]
        [DataMember]
        public int ShiftId { get; set; }

        /// <summary>
        /// This fixed date is shared by every instance. Because it is a static field, it is neither
        /// a column nor a per-object serialized value.
        /// </summary>
        [XmlIgnoreIgnoreAttribute]
        [JsonIgnore]
        public static readonly System.DateTime InitialRevisionDate = new System.DateTime(2012, 1, 1);


    }
}

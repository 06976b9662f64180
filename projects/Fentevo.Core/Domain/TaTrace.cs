/*
 * Records one change action: the administrator or user who made it, the caller type, the address
 * it came from, when it happened, the affected user and a DateFrom/DateTo range, plus notes.
 * TaTraceDetail rows point back to a record through its Id. Each property is exposed to
 * data-contract serialization, XML and table mapping. The editor, user and date columns carry
 * named indexes.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DataContract]
	[XmlRoot]
	[DBTable]
    public class TaTrace
    {
        [DataMember]
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, like EditorUserId and UserId, so a record can name an administrator, a user,
        /// both or neither as editor. Each non-null value is a foreign key into its table.
        /// </summary>
        [DataMember]
        [XmlElement]
        [DomainMapper.Property(Index = "IX_TaTrace_EditorAdminId", ForeignKey = typeof(Administrator))]
        public int? EditorAdminId { get; set; }

        [DataMember]
        [XmlElement]
        [DomainMapper.Property(Index = "IX_TaTrace_EditorUserId", ForeignKey = typeof(User))]
        public int? EditorUserId { get; set; }

        [DataMember]
        [XmlAttribute]
        [Property]
        public ServiceCallerTypes CallerType { get; set; }

        [DataMember]
        [XmlAttribute]
        [DomainMapper.Property(Index = "IX_TaTrace_ActionTime")]
        public DateTime ActionTime { get; set; }

        [DataMember]
        [XmlAttribute]
        [Property]
        public TaChangeActions ChangeAction { get; set; }

        [DataMember]
        [XmlAttribute]
        [Property]
        public string RemoteAddress { get; set; }

        [DataMember]
        [XmlElement]
        [DomainMapper.Property(Index = "IX_TaTrace_UserId", ForeignKey = typeof(User))]
        public int? UserId { get; set; }

        [DataMember]
        [XmlAttribute]
        [DomainMapper.Property(Index = "IX_TaTrace_DateFrom")]
        public DateTime DateFrom { get; set; }

        [DataMember]
        [XmlAttribute]
        [DomainMapper.Property(Index = "IX_TaTrace_DateTo")]
        public DateTime DateTo { get; set; }

        [DataMember]
        [XmlElement]
        [Property]
        public string Notes { get; set; }
    }
}

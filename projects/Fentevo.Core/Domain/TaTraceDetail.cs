/*
 * Stores one changed property of a TaTrace record as old and new text. It is tied to its parent by
 * TaTraceMasterId, an indexed foreign key, so all details of one trace can be found by that key.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DataContract]
    [XmlRoot]
    [DBTable]
    public class TaTraceDetail
    {
        [DataMember]
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [DataMember]
        [XmlAttribute]
        [DomainMapper.Property(Index = "IX_TaTraceDetailMasterId", ForeignKey = typeof(TaTrace))]
        public int TaTraceMasterId { get; set; }

        [DataMember]
        [XmlAttribute]
        [Property(Default = "0")]
        public TaChangeProperties ChangedProperty { get; set; }

        [DataMember]
        [XmlElement]
        [Property]
        public string OldValue { get; set; }

        [DataMember]
        [XmlElement]
        [Property]
        public string NewValue { get; set; }
    }
}

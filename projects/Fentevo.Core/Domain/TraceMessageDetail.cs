/*
 * Stores one changed property of a TraceMessage as a property name with old and new values in
 * text. It is tied to the parent by the indexed foreign key TraceMessageMasterId.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DataContract]
    [XmlRoot]
    [DBTable]
    public class TraceMessageDetail
    {
        [DataMember]
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [DataMember]
        [XmlAttribute]
        [DomainMapper.Property(Index = "IX_TraceDetails_MasterId", ForeignKey = typeof(TraceMessage))]
        public int TraceMessageMasterId { get; set; }

        [DataMember]
        [XmlAttribute]
        [Property]
        public string ChangedProperty { get; set; }

        [DataMember]
        [XmlElement]
        [Property]
        public string OldValue { get; set; }

        [DataMember]
        [XmlElement]
        [Property]
        public string NewValue { get; set; }

        public TraceMessageDetail()
        {

        }

        /// <summary>
        /// Copies the property name and both values from a PropertyDiffData under the given master
        /// Id. A null pd throws NullReferenceException at its first use, after TraceMessageMasterId
        /// has already been set.
        /// </summary>
        public TraceMessageDetail(int traceMessageMasterId, PropertyDiffData pd)
        {
            TraceMessageMasterId = traceMessageMasterId;
            ChangedProperty = pd.ChangedProperty;
            OldValue = pd.OldValue;
            NewValue = pd.NewValue;
        }

    }
}

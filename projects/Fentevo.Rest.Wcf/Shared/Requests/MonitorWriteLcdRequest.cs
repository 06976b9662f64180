/*
 * Data-contract request that writes text for a place. It has a place id, a message duration and
 * twelve message strings, numbered 1 to 6, each with an L and an R variant.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Requests
{
    [DataContract]
    public class MonitorWriteLcdRequest
    {
        [DataMember]
        public int PlaceId { get; set; }
        [DataMember]
        public int LcdMessageDuration { get; set; }
        /// <summary>
        /// Nothing here constrains or defaults these strings, so any that are never set stay null.
        /// </summary>
        [DataMember]
        public string Message1L { get; set; }
        [DataMember]
        public string Message1R { get; set; }
        [DataMember]
        public string Message2L { get; set; }
        [DataMember]
        public string Message2R { get; set; }
        [DataMember]
        public string Message3L { get; set; }
        [DataMember]
        public string Message3R { get; set; }
        [DataMember]
        public string Message4L { get; set; }
        [DataMember]
        public string Message4R { get; set; }
        [DataMember]
        public string Message5L { get; set; }
        [DataMember]
        public string Message5R { get; set; }
        [DataMember]
        public string Message6L { get; set; }
        [DataMember]
        public string Message6R { get; set; }
    }
}

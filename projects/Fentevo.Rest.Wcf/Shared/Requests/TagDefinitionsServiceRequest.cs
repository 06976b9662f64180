/*
 * Data-contract request that names one tag definition by id, together with a Confirm flag.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Requests
{
    [DataContract]
    public class TagDefinitionsServiceRequest
    {
        [DataMember]
        public int TagDefinitionId { set; get; }

        [DataMember]
        public bool Confirm { set; get; }
    }
}

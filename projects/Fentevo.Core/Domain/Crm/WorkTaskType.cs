/*
 * A named work task type on a FentevoObject base, tagged for the mapper and as a data member.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class WorkTaskType : FentevoObject {
        
        [DataMember, Property()]
        public string Name { get; set; }
    }
}

/*
 * A link row tying one user to one work task, with UserType giving the kind of participation. Each
 * field is both mapper-tagged and a data member.
 */
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class WorkTaskParticipant {
        [PrimaryKey, DataMember]
        public int Id { get; set; }
        [DataMember, Property(BelongsTo = "Fentevo.Domain.WorkTask")]
        public int WorkTaskId { get; set; }
        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int UserId { get; set; }
        [DataMember, Property]
        public WorkTaskParticipantType UserType { get; set; }
    }
}

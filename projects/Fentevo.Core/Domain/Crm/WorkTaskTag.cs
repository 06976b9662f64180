/*
 * A link row assigning one TagDefinition to one WorkTask, so a task can carry many tags and a tag
 * can mark many tasks.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class WorkTaskTag {
        [DataMember, PrimaryKey()]
        public int Id { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.TagDefinition")]
        public int TagDefinitionId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.WorkTask")]
        public int WorkTaskId { get; set; }               
    }
}

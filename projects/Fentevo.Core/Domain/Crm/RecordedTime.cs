/*
 * Time a user recorded against a work task, optionally tied to a task message, with a source and
 * an ongoing flag. The raw start and end are mapper-tagged but are not data members, so clients
 * get the derived Duration instead. WorkTask and Pause are data members only.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class RecordedTime {
        
        [PrimaryKey, DataMember]
        public int Id { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.WorkTask")]
        public int WorkTaskId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int UserId { get; set; }

        [Property()]
        public DateTime RecordedStart { get; set; }

        [Property()]
        public DateTime RecordedEnd { get; set; }

        [DataMember, Property()]
        public bool Ongoing { get; set; }

        [DataMember]
        public int Duration {
            get {
                // Floors whole minutes, so 90 s gives 1, and an end 90 s before the start gives -2
                // rather than -1. The empty setter drops incoming values.
                return (int)Math.Floor((RecordedEnd - RecordedStart).TotalMinutes);
            }
            set { }
        }

        [DataMember, Property()]
        public RecordedTimeSource RecordedTimeSource { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.Crm.WorkTaskMessage")]
        public int WorkTaskMessageId { get; set; }

        [DataMember]
        public WorkTask WorkTask { get; set; }

        [DataMember]
        public bool Pause { get; set; }
    }
}

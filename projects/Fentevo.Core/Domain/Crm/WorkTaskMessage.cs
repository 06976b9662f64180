/*
 * One entry in a work task's message thread, typed by WorkTaskMessageType. It can carry e-mail
 * details (subject, sender, recipients), the author user or partner contact, a linked recorded
 * time and the text. WorkTaskId has a named index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Crm
{
    [DataContract, DBTable()]
    public class WorkTaskMessage
    {
        [PrimaryKey, DataMember]
        public int Id { get; set; }
        [DataMember, Property(BelongsTo = "Fentevo.Domain.WorkTask", Index = "IX_WorkTaskMessage_WorkTaskId")]
        public int WorkTaskId { get; set; }
        [DataMember, Property()]
        public WorkTaskMessageType Type { get; set; }
        /// <summary>
        /// JsonIgnore drops this from System.Text.Json output, and without DataMember it is also
        /// absent from data-contract output. DeletedOn is handled the same way.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore, Property()]
        public string EmailMessageId { get; set; }
        [DataMember, Property()]
        public string EmailSubject { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int UserId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.PartnerContact")]
        public int PartnerContactId { get; set; }

        [DataMember, Property()]
        public string FromEmailAddress { get; set; }
        [DataMember, Property()]
        public string FromEmailSender { get; set; }
        [DataMember, Property(BelongsTo = "Fentevo.Domain.RecordedTime")]
        public int RecordedTimeId { get; set; }
        [DataMember, Property(Length = 2000)]
        public string EmailRecipients { get; set; }
        /// <summary>
        /// Created is tagged for the mapper only and is not a data member.
        /// </summary>
        [Property()]
        public DateTime Created { get; set; }
        [System.Text.Json.Serialization.JsonIgnore, Property()]
        public DateTime DeletedOn { get; set; }
        [DataMember, Property(Length = 2000)]
        public string Content { get; set; }
        /// <summary>
        /// A stored number separate from the Attachments list below; nothing in this class keeps it
        /// equal to Attachments.Count.
        /// </summary>
        [DataMember, Property()]
        public int AttachmentCount { get; set; }
        [DataMember]
        public List<WorkTaskAttachment> Attachments { get; set; }
    }
}

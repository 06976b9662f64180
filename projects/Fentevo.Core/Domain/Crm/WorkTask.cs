/*
 * A task, or a project when IsProject is set, with status, type, creator details, assignee,
 * deadline, planning window, archive and delete stamps, and a parent link through ParentTaskId.
 * Scalar columns carry the DomainMapper Property tag. The lists and objects further down (tags,
 * participants, partners, recorded times, messages, calls, documents, mails, attachments, drafts,
 * ParentWorkTask) carry only DataMember and are not tagged as columns.
 */
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class WorkTask {
        
        [DataMember, PrimaryKey()]
        public int Id { get; set; }
        
        [DataMember, Property()]
        public int TaskTypeId { get; set; }

        [DataMember, Property()]
        public WorkTaskStatus TaskStatus { get; set; }

        [DataMember, Property()]
        public string Name { get; set; }

        [DataMember, Property(Length = 2000)]
        public string Description { get; set; }

        [DataMember, Property()]
        public bool IsProject { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.WorkTask")]
        public int ParentTaskId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int CodeksUserId { get; set; }

        /// <summary>
        /// CreatedOn, Deadline, ArchivedOn and DeletedOn are mapper-tagged but are not data
        /// members, so a data-contract client never sees them. ArchivedBy and DeletedBy are still
        /// sent.
        /// </summary>
        [Property()]
        public DateTime CreatedOn { get; set; }

        [DataMember, Property()]
        public string CreatedByEmailMessageId { get; set; }

        [DataMember, Property()]
        public string CreatedByEmailAddress { get; set; }

        [DataMember, Property()]
        public string CreatedByEmailSender { get; set; }

        /// <summary>
        /// Carries no attributes at all: it is neither tagged for the mapper nor a data member.
        /// </summary>
        public WorkTaskCreator CreatedBy { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int AssignedUserId { get; set; }

        [Property()]
        public DateTime Deadline { get; set; }

        [Property()]
        public DateTime ArchivedOn { get; set; }

        [DataMember, Property()]
        public int ArchivedBy { get; set; }

        [Property()]
        public DateTime DeletedOn { get; set; }

        [DataMember, Property()]
        public int DeletedBy { get; set; }

        [DataMember, Property()]
        public DateTime PlannedStart { get; set; }

        [DataMember, Property()]
        public DateTime PlannedEnd { get; set; }

        /// <summary>
        /// StoragePath has no DataMember, so the path stays out of data-contract output.
        /// </summary>
        [Property(Length = 512)]
        public string StoragePath { get; set; }

        [DataMember]
        public BasicUserInfo AssignedUser { get; set; }

        [DataMember]
        public List<TagDefinition> Tags { get; set; }

        /// <summary>
        /// Participants appear twice, as bare user ids and as BasicUserInfo objects, and nothing
        /// here keeps the two lists in step.
        /// </summary>
        [DataMember]
        public List<int> WorkTaskParticipantIds { get; set; }

        [DataMember]
        public List<BasicUserInfo> WorkTaskParticipants { get; set; }

        [DataMember]
        public List<int> WorkTaskPartners { get; set; }

        [DataMember]
        public List<RecordedTime> RecordedTimes { get; set; }

        /// <summary>
        /// The draft members are separate from the Messages, RecordedTimes and WorkTaskAttachments
        /// lists, and nothing in this class links them.
        /// </summary>
        [DataMember]
        public WorkTaskMessage UserMessageDraft { get; set; }

        [DataMember]
        public RecordedTime RecordedTimeDraft { get; set; }

        [DataMember]
        public List<WorkTaskAttachment> DraftAttachments { get; set; }

        [DataMember]
        public List<WorkTaskMessage> Messages { get; set; }

        [DataMember]
        public List<PhoneCall> PhoneCalls { get; set; }

        [DataMember]
        public List<UserDocument> UserDocuments { get; set; }

        [DataMember]
        public List<Fentevo.Domain.Mail.ReceivedMail> ReceivedMails { get; set; }

        [DataMember]
        public List<WorkTaskAttachment> WorkTaskAttachments { get; set; }

        [DataMember]
        public WorkTask ParentWorkTask { get; set; }

        
    }
}

/*
 * Defines the columns shared by SentMail and ReceivedMail: the raw message bytes, status and
 * lifecycle dates, links to a user, partner and work task, headers, and text and HTML bodies.
 * WorkTask and Attachments are data members without Property, so they are carried in the contract
 * but are not mapped columns. Each subclass implements MailType as a constant name.
 */
using System;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

using Fentevo.Domain.Crm;

namespace Fentevo.Domain.Mail
{
    [DataContract]
    public abstract class MailBase
    {
        [PrimaryKey][DataMember] public int Id { get; set; }
        /// <summary>
        /// Stored as a binary blob; JsonIgnore and no DataMember keep the raw bytes out of both
        /// serialized forms.
        /// </summary>
        [Property(ColumnType = "BinaryBlob"), JsonIgnore] public byte[] Message { get; set; }
        [Property][DataMember] public MailStatus Status { get; set; }
        /// <summary>
        /// The four lifecycle dates are stored but are not data members.
        /// </summary>
        [Property] public DateTime TransferredOn { get; set; }
        [Property] public DateTime ProcessedOn { get; set; }
        [Property] public DateTime ArchivedOn { get; set; }
        [Property] public DateTime DeletedOn { get; set; }
        /// <summary>
        /// These BelongsTo ids are non-nullable ints, so an unset link holds 0 rather than null.
        /// </summary>
        [Property(BelongsTo = "Fentevo.Domain.User")][DataMember] public int CodeksUserId { get; set; }
        [Property(BelongsTo = "Fentevo.Domain.Crm.Partner")][DataMember] public int PartnerId { get; set; }
        [Property(BelongsTo = "Fentevo.Domain.Crm.WorkTask")][DataMember] public int WorkTaskId { get; set; }
        [Property] public DateTime SentDate { get; set; }
        /// <summary>
        /// Each header field is limited to 1024 characters.
        /// </summary>
        [Property(Length = 1024)][DataMember] public string Sender { get; set; }
        [Property(Length = 1024)][DataMember] public string MailTo { get; set; }
        [Property(Length = 1024)][DataMember] public string MailCc { get; set; }
        [Property(Length = 1024)][DataMember] public string Subject { get; set; }
        [Property][DataMember] public string TextContent { get; set; }
        [Property][DataMember] public string HtmlContent { get; set; }
        [Property][DataMember] public int AttachmentCount { get; set; }
        [Property(Length = 512)][DataMember] public string MailStoragePath { get; set; }
        /// <summary>
        /// Not mapped columns, so each holds only what code assigns to it.
        /// </summary>
        [DataMember] public WorkTask WorkTask { get; set; }
        [DataMember] public List<ReceivedMailAttachment> Attachments { get; set; }

        public abstract string MailType { get; }
    }
}

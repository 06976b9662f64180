/*
 * Maps one mail attachment to a database row through the DomainMapper attributes, keeping the file
 * bytes in a binary blob column and linking each row to its parent sent mail.
 */
using Fentevo.DomainMapper;


namespace Fentevo.Domain.Mail
{
    /// <summary>
    /// Stored attachment of a sent mail, indexed by SentMailId.
    /// </summary>
    [DBTable]
    public class SentMailAttachment
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Property(BelongsTo = "Fentevo.Domain.Mail.SentMail", Index = "IX_SMailAttachment_MailId")]
        public int SentMailId { get; set; }

        [Property]
        public string ContentId { get; set; }

        [Property]
        public string FileName { get; set; }

        [Property]
        public string MimeType { get; set; }

        /// <summary>
        /// The whole file is held in memory as one byte array.
        /// </summary>
        [Property(ColumnType = "BinaryBlob")]
        public byte[] Content { get; set; }

        public SentMailAttachment() { }
    }
}

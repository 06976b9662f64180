/*
 * Stores one attachment of a received mail: ReceivedMailId is indexed and points to the
 * ReceivedMail, and the file bytes sit in a binary blob alongside file name, MIME type and content
 * id.
 */
using Fentevo.DomainMapper;


namespace Fentevo.Domain.Mail
{
    [DBTable]
    public class ReceivedMailAttachment
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Property(Index = "IX_RMailAttachment_MailId", BelongsTo = "Fentevo.Domain.Mail.ReceivedMail")]
        public int ReceivedMailId { get; set; }

        [Property]
        public string ContentId { get; set; }

        [Property]
        public string FileName { get; set; }

        [Property]
        public string MimeType { get; set; }

        [Property(ColumnType = "BinaryBlob")]
        public byte[] Content { get; set; }

        public ReceivedMailAttachment() { }
    }
}

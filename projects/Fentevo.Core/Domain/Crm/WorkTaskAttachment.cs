/*
 * A file attached to a work task and optionally to one of its messages, holding the uploading
 * user, upload time, content id, file name, MIME type and raw bytes.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;

namespace Fentevo.Domain.Crm {
    [DataContract, DBTable()]
    public class WorkTaskAttachment {
        [PrimaryKey(), DataMember]
        public int Id { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.Crm.WorkTask")]
        public int WorkTaskId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.Crm.WorkTaskMessage")]
        public int WorkTaskMessageId { get; set; }

        [DataMember, Property(BelongsTo = "Fentevo.Domain.User")]
        public int CodeksUserId { get; set; }

        [Property()]
        public DateTime UploadTime { get; set; }

        [Property()]
        public string ContentId { get; set; }

        [DataMember, Property()]
        public string FileName { get; set; }

        [DataMember, Property()]
        public string MimeType { get; set; }
        
        /// <summary>
        /// The bytes go to a BinaryBlob column and, lacking DataMember, are left out of
        /// data-contract output, as are UploadTime and ContentId.
        /// </summary>
        [Property(ColumnType = "BinaryBlob")]
        public byte[] Content { get; set; }        
    }
}

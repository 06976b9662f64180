/*
 * Stores a document attached to an admin. Most descriptive fields and the content are marked
 * encrypted and kept as binary blobs. A blind index of the document id makes that id searchable
 * while it stays encrypted. Validity dates, status and a plain copy of the document type remain
 * ordinary columns, so they can be indexed and filtered.
 */
using System;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    [DBTable]
    public class AdminDocument
    {
        [PrimaryKey]
        public int Id { get; set; }

        [PropertyAttribute(Index = "IX_AdminDocuments_AdminId")]
        public int AdminId { get; set; }

        /// <summary>
        /// Encrypted columns are declared as BinaryBlob whatever their .NET type, including enums
        /// such as DocumentType and FileType.
        /// </summary>
        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public string Filename { get; set; }

        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public UserDocumentTitle DocumentType { get; set; }

        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public DocumentFileType FileType { get; set; }
        [PropertyAttribute()]
        public string Version { get; set; }

        /// <summary>
        /// Document content
        /// </summary>
        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public byte[] Document { get; set; }

        /// <summary>
        /// A null Document yields an empty stream rather than an exception.
        /// </summary>
        public System.IO.MemoryStream GetDocumentStream()
        {
     
            return new System.IO.MemoryStream(Document ?? new byte[0]);
        }

        [PropertyAttribute()]
        public DateTime DateAdded { get; set; }

        [PropertyAttribute()]
        public DateTime DateChanged { get; set; }
        [PropertyAttribute()]
        public DateTime DateCanceled { get; set; }

        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public FileStorageType FileStorageType { get; set; }

        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public string FileSystemLocation { get; set; }

        [PropertyAttribute()]
        public UserDocumentStatus Status { get; set; }

        // information about the document

        [PropertyAttribute(IsEncrypted = true, ColumnType = "BinaryBlob")]
        public string DocumentId { get; set; }

        /// <summary>
        /// DocumentIdIndex is the 32-byte blind index of the encrypted DocumentId. It is indexed,
        /// so equality lookups by document id can run without decrypting that column.
        /// </summary>
        [PropertyAttribute(BlindIndexOf = "DocumentId", Length = 32, Index = "IX_AdminDocuments_DocIdIndex")]
        public byte[] DocumentIdIndex { get; set; }
        
        [PropertyAttribute()]
        public UserDocumentProcessingStatus ProcessingStatus { get; set; }

        [PropertyAttribute()]
        public DateTime DocumentDateIssued { get; set; }

        [PropertyAttribute(Index = "IX_AdminDocuments_ValidFrom")]
        public DateTime DocumentValidFrom { get; set; }

        [PropertyAttribute(Index = "IX_AdminDocuments_ValidTo")]
        public DateTime DocumentValidTo { get; set; }

        /// <summary>
        /// This is an unencrypted column of the same enum type as the encrypted DocumentType.
        /// </summary>
        [PropertyAttribute()]
        public UserDocumentTitle DocumentTypePlain { get; set; }

        [PropertyAttribute()]
        public decimal Amount { get; set; }

        public AdminDocument()
        {
        }
    }
}
